using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using ObraLio.Helpers;

namespace ObraLio.Repo
{
	public class ActualPos
	{
		HttpClient HttpClientData = new HttpClient();
		bool sendResoult;

		public ActualPos()
		{
			// A send that takes longer than five seconds is cancelled and counted as failed.
			HttpClientData.Timeout = TimeSpan.FromSeconds(5);


		}

		public bool SendPosition(ModelLoc position)
		{
			if (position == null)
				return false;

			Send(position);

			// Send is async void and is not awaited, so this returns the result of an earlier send
			// (false before the first one finishes).
			return sendResoult;
		}

		async void Send(ModelLoc position)
		{
			try
			{
				// Escaped quotes in the serialized JSON are turned back into plain quotes before
				// posting.
				var jsondata = new StringContent(JsonConvert.SerializeObject(position).Replace(@"\""", @""""), Encoding.UTF8, "application/json");

				var response = await HttpClientData.PostAsync(Helpers.Settings.Host + "/api/lastlocation/addactuallocation", jsondata);
				if (response.IsSuccessStatusCode)
				{
					//Dane zostały wysłane
					sendResoult = true;
				}
				else
				{
					sendResoult = false;
				}

			}
			catch (Exception e)
			{
				sendResoult = false;
			}

		}
	}
}
