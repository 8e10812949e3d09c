/*
 * Plain data holder that pairs a geolocator Position with a country, a numeric status and a
 * creation time.
 */
using System;
using Plugin.Geolocator.Abstractions;
namespace LANDANIX.Repo
{
    public class EVTEROPosition
    {
        public Position position { get; set; }
        public string country { get; set; }
        public int status { get; set; }
        public DateTime createdAt { get; set; }
    }
}
