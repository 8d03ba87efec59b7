/*
 * Runs one place-marker command from the command line inside an ASP.NET application hosted over
 * the folder above the executable's directory, and prints the text that comes back. Main creates
 * SiteHost in that application's own domain, then Run sets up a request context, may add or delete
 * one marker, and lists the markers.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Model;
using Service;
using Service.Interface;

namespace Example
{
    /// <summary>
    /// Does the web server's part: an ASP.NET application over the site folder, with one request,
    /// in which PlaceService runs one job.
    /// </summary>
    public class SiteHost : MarshalByRefObject
    {
        public static SiteHost Create(string siteFolder)
        {
            // CreateApplicationHost makes a new application domain rooted at the full path and
            // loads SiteHost there, so the caller gets a proxy; deriving from MarshalByRefObject
            // lets Run be called across that boundary.
            return (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", Path.GetFullPath(siteFolder));
        }

        public string Run(string[] args)
        {
            StringWriter output = new StringWriter();
            // Set before the service is made, so its calls see a current HttpContext; the request
            // writes to the same writer Run returns.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("", "", output));
            IPlaceService service = new PlaceService();
            // Any other argument count or verb only lists; for example, add B 25.2 121.6 prints
            // the result code, then the list.
            if (args.Length == 4 && (args[0] == "add" || args[0] == "del"))
            {
                PlaceModel model = new PlaceModel { PlaceType = args[1], Latitude = args[2], Longitude = args[3] };
                ReturnResult result = args[0] == "add" ? service.AddPlace(model) : service.DelPlace(model);
                output.WriteLine(result.Code);
            }
            // A null list prints nothing.
            foreach (PlaceModel place in service.GetPlaces() ?? new System.Collections.Generic.List<PlaceModel>())
            {
                output.WriteLine(place.PlaceType + ";" + place.Latitude + ";" + place.Longitude);
            }
            return output.ToString();
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string siteFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..");
            Console.Write(SiteHost.Create(siteFolder).Run(args));
        }
    }
}
