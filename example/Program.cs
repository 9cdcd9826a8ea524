using System;
using Velbezo.Example;

// The start: does the Android host's part, then reads commands ("help" lists them).
ConsoleHost.Start(Console.In).Run();
