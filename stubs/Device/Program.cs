// The phone's launcher: starts the app (its MainLauncher activity) on the stand-in and reads typed commands from standard input.
using System;
using System.Reflection;

Phone.Device.Start(Assembly.Load("RalmeFen"));
Phone.Device.Run(Console.In);
return 0;
