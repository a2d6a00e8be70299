/*
 * STAND-IN for the licensing web service, which is outside the program and can't be had.
 * A small HTTP service (HttpListener, run with mono) on the address given as its argument, the
 * APIUrl of the secure config. It takes the request LicenceViewModel.SearchFile sends
 * (code, machine_id, version) and always refuses: licensing_status "FAIL" with a message that
 * names the machine id it was asked about.
 */
using System;
using System.Net;
using System.Text;

namespace LicenceServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("Licence server stand-in listening on {0}", args[0]);
            while (true)
            {
                var context = listener.GetContext();
                var query = context.Request.QueryString;
                Console.WriteLine("code={0} machine_id={1} version={2}", query["code"], query["machine_id"], query["version"]);
                var message = string.Format("Licencja nie została aktywowana dla komputera {0}.", query["machine_id"]);
                var json = "{\"licensing_status\":\"FAIL\",\"licensing_message\":\"" + message.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
                var body = Encoding.UTF8.GetBytes(json);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
