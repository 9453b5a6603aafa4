// Stands in for the phone and the app's platform project: runs the app and reads the user's commands.
using System;
using Solmedex.Host;

using (var driver = new Driver())
{
    Console.WriteLine(driver.Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080"));
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        var text = driver.Run(line);
        if (text != null)
        {
            Console.WriteLine("> " + line.Trim());
            Console.WriteLine(text);
        }
    }
}
return 0;
