// Plays the phone's part for OBREREN Mobile: starts the app on the text screen and prints it, then reads one action
// per line from standard input and prints the screen after each. Actions:
//   tap TARGET | toggle TARGET | tab TITLE | back | quit
//   enter TARGET TEXT | pick TARGET ITEM | setdate TARGET yyyy-MM-dd | settime TARGET HH:mm
// A TARGET is an element's visible text or its x:Name; quote it when it has spaces: tap "Log Out".
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

Forms.Init();
TextScreen.Start(() => new OBREREN.Mobile.App());
Console.WriteLine(TextScreen.Render());

string line;
while ((line = Console.ReadLine()) != null)
{
    var words = Split(line);
    if (words.Count == 0)
        continue;
    string verb = words[0].ToLowerInvariant();
    if (verb == "quit")
        break;
    string target = words.Count > 1 ? words[1] : "";
    string rest = words.Count > 2 ? string.Join(" ", words.GetRange(2, words.Count - 2)) : "";
    string all = string.Join(" ", words.GetRange(1, words.Count - 1));
    try
    {
        switch (verb)
        {
            case "tap": TextScreen.Tap(all); break;
            case "toggle": TextScreen.Toggle(all); break;
            case "tab": TextScreen.Tab(all); break;
            case "back": TextScreen.Back(); break;
            case "enter": TextScreen.Enter(target, rest); break;
            case "pick": TextScreen.Pick(target, rest); break;
            case "setdate": TextScreen.SetDate(target, DateTime.ParseExact(rest, "yyyy-MM-dd", CultureInfo.InvariantCulture)); break;
            case "settime": TextScreen.SetTime(target, TimeSpan.ParseExact(rest, @"hh\:mm", CultureInfo.InvariantCulture)); break;
            default: Console.WriteLine("? unknown action: " + verb); continue;
        }
    }
    catch (Exception e)
    {
        Console.WriteLine("! " + e.Message);
    }
    Console.WriteLine(TextScreen.Render());
}

// words separated by spaces; "quoted words" stay together
static List<string> Split(string line)
{
    var words = new List<string>();
    var word = "";
    bool quoted = false, any = false;
    foreach (char c in line.Trim())
    {
        if (c == '"') { quoted = !quoted; any = true; }
        else if (c == ' ' && !quoted) { if (any) words.Add(word); word = ""; any = false; }
        else { word += c; any = true; }
    }
    if (any) words.Add(word);
    return words;
}
