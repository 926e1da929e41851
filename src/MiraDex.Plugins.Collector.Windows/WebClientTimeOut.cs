using System.Net;

namespace MiraDex.Plugins.Collector.Windows;

#pragma warning disable SYSLIB0014 // WebClient is what SystemInformation downloads the update details with
/// <summary>
/// WebClient whose requests time out after TimeOut milliseconds.
/// </summary>
public class WebClientTimeOut : WebClient
{
    public int TimeOut { get; set; } = 100000;

    protected override WebRequest GetWebRequest(Uri address)
    {
        var request = base.GetWebRequest(address);
        request.Timeout = TimeOut;
        return request;
    }
}
