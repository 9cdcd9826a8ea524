using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using MvvmCross;
using MvvmCross.ViewModels;
using Velbezo.Core;
using Velbezo.Data.Enums;
using Velbezo.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velbezo.Tests
{
    /// <summary>
    /// The app started as the console host (example/) starts it, on a data folder of its own,
    /// with the popups answered from Answers and what the host prints kept in Output.
    /// </summary>
    public class TestApp
    {
        public Answers Answers { get; } = new Answers();
        public StringWriter Output { get; } = new StringWriter();
        public ConsoleHost Host { get; private set; }

        /// <summary>
        /// A new, empty data folder: settings and database start as on a new phone.
        /// </summary>
        public static TestApp NewPhone()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "velbezo-tests", Guid.NewGuid().ToString()));
            return new TestApp();
        }

        /// <summary>
        /// A new phone whose first-run setup is done: a man of 30, 80 kg, 180 cm, in Poland (0.2).
        /// </summary>
        public static TestApp SetUp()
        {
            var app = NewPhone();
            SettingsService.Sex = Sex.Male;
            SettingsService.Age = 30;
            SettingsService.WeightKg = 80;
            SettingsService.WeightLb = 176;
            SettingsService.HeightCm = 180;
            SettingsService.SelectedLimit = 0.2;
            SettingsService.SelectedCountryId = 30;
            SettingsService.IsAppInitialized = true;
            return app.Start();
        }

        /// <summary>
        /// Starts (or restarts) the program on this phone's data.
        /// </summary>
        public TestApp Start()
        {
            Console.SetOut(Output);
            Host = ConsoleHost.Start(Answers);
            return this;
        }

        public T Screen<T>() where T : IMvxViewModel => Host.Screens.OfType<T>().Last();

        public T Resolve<T>() where T : class => Mvx.IoCProvider.Resolve<T>();

        public bool Printed(string text) => Output.ToString().Contains(text);

        /// <summary>
        /// A picker's answer for the given time, and the time now to the minute moved by minutes.
        /// </summary>
        public static string At(DateTime time) => time.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);

        public static DateTime Minutes(int minutes) => ConsoleHost.ParseTime(minutes.ToString()).Value;

        /// <summary>
        /// Waits for work that the app leaves running in the background.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
                Thread.Sleep(20);
            }
        }

    }

    /// <summary>
    /// The lines that the popups read, one answer a line.
    /// </summary>
    public class Answers : TextReader
    {
        private readonly ConcurrentQueue<string> _lines = new ConcurrentQueue<string>();

        public void Add(params string[] lines)
        {
            foreach (var line in lines) _lines.Enqueue(line);
        }

        public override string ReadLine() => _lines.TryDequeue(out var line) ? line : null;
    }
}
