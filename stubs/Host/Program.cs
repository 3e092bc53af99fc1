// The program that plays Android's part: starts the back-end stand-in, points the app at it, launches the app's
// MainActivity on the device and runs the device's text screen from standard input.
using System;
using System.IO;
using System.Linq;
using FenleNor.Server;
using Xamarin.Forms.Platform.Android;

var server = StandInServer.Start();
Environment.SetEnvironmentVariable("DRALENIX_BASE_URL", server.BaseUrl);
var dataDir = Path.Combine(Path.GetTempPath(), "fenlenor-device-" + Guid.NewGuid().ToString("N"));
Directory.CreateDirectory(dataDir);
Environment.SetEnvironmentVariable("DEVICE_DATA_DIR", dataDir);

var logShown = 0;
void Print(string screen)
{
    // Text messages the server sends reach this phone.
    var log = server.Log.ToList();
    foreach (var line in log.Skip(logShown).Where(l => l.Contains("SMS to ") || l.Contains("E-mail to ")))
        Console.WriteLine((line.Contains("SMS to ") ? "sms: " : "email: ") + line);
    logShown = log.Count;
    Console.WriteLine(screen);
    Prompt();
}

void Prompt() => Console.WriteLine("> commands: show, tap TEXT|N, type FIELD TEXT, pick FIELD ITEM, toggle FIELD, answer TEXT, back, refresh, location LAT LNG, push TITLE | BODY, link URL, network on|off, quit");

// network off | network on: the phone's network, then the screen again.
string SetNetwork(bool on)
{
    Plugin.Connectivity.CrossConnectivity.Device.IsConnected = on;
    return DeviceScreen.Show();
}

// A FIELD with spaces is written in quotes: type "Phone number" 07700900123
(string, string) Split(string text)
{
    text = text.Trim();
    if (text.StartsWith("\""))
    {
        var end = text.IndexOf('"', 1);
        return end < 0 ? (text.Trim('"'), "") : (text.Substring(1, end - 1), text.Substring(end + 1).Trim());
    }
    var space = text.IndexOf(' ');
    return space < 0 ? (text, "") : (text.Substring(0, space), text.Substring(space + 1).Trim());
}

// location LAT LNG: where the phone is (its GPS fix), then the screen again.
string Locate(string lat, string lng)
{
    Xamarin.Essentials.Geolocation.DeviceLocation = new Xamarin.Essentials.Location(
        double.Parse(lat, System.Globalization.CultureInfo.InvariantCulture), double.Parse(lng, System.Globalization.CultureInfo.InvariantCulture));
    return DeviceScreen.Show();
}

Print(DeviceScreen.Launch<FenleNor.PassengerApp.Droid.MainActivity>());
string input;
while ((input = Console.ReadLine()) != null)
{
    var (command, rest) = Split(input);
    var (field, value) = Split(rest);
    if (command == "quit")
        break;
    try
    {
        Print(command switch
        {
            "show" => DeviceScreen.Show(),
            "tap" => DeviceScreen.Tap(rest),
            "type" => DeviceScreen.Type(field, value),
            "pick" => DeviceScreen.Pick(field, value),
            // link URL: a link tapped outside the app (e.g. in an e-mail), delivered to the activity as Android does.
            "link" => DeviceScreen.NewIntent(new Android.Content.Intent("android.intent.action.VIEW").PutExtra("link", rest)),
            "network" => SetNetwork(rest == "on"),
            "toggle" => DeviceScreen.Toggle(rest.Trim('"')),
            "answer" => DeviceScreen.Answer(rest),
            "back" => DeviceScreen.Back(),
            "refresh" => DeviceScreen.Refresh(),
            "location" => Locate(field, value),
            // push TITLE | BODY: a push message reaches the phone.
            "push" => DeviceScreen.Push(rest.Split('|', 2)[0].Trim(), rest.Contains('|') ? rest.Split('|', 2)[1].Trim() : ""),
            _ => throw new InvalidOperationException($"Unknown command '{command}'."),
        });
    }
    catch (Exception ex)
    {
        Console.WriteLine("? " + ex.Message);
        Prompt();
    }
}

server.Stop();
Directory.Delete(dataDir, true);
