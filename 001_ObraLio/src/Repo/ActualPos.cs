using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ObraLio.Helpers;

namespace ObraLio.Repo
{
	public class ActualPos
	{
		HttpClient HttpClientData = new HttpClient();
		bool sendResult;

		public ActualPos()
		{
			// A send that takes longer than five seconds is cancelled and counted as failed.
			HttpClientData.Timeout = TimeSpan.FromSeconds(5);


		}

		public bool SendPosition(ModelLoc position)
		{
			if (position == null)
				return false;

			// Waits for this send, so the result is the one of this position (the caller runs on a
			// background thread).
			Send(position).Wait();

			return sendResult;
		}

		async Task Send(ModelLoc position)
		{
			try
			{
				var jsondata = new StringContent(JsonConvert.SerializeObject(position), Encoding.UTF8, "application/json");

				var response = await HttpClientData.PostAsync(Helpers.Settings.Host + "/api/lastlocation/addactuallocation", jsondata);
				if (response.IsSuccessStatusCode)
				{
					//Dane zostały wysłane
					sendResult = true;
				}
				else
				{
					sendResult = false;
				}

			}
			catch (Exception e)
			{
				sendResult = false;
			}

		}
	}
}
