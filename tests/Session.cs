using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The start (examples/Player) in an application domain of its own, so that each test begins with
/// the program's static state as a fresh process has it, on a data folder of its own.
/// </summary>
public sealed class Session : IDisposable
{
    readonly AppDomain domain;
    readonly Remote remote;

    public string DataPath { get; }

    public Session(string dataPath = null)
    {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "player-tests", Guid.NewGuid().ToString());
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        // Screenshots go to a Pictures folder of the test's own.
        Environment.SetEnvironmentVariable("XDG_PICTURES_DIR", Path.Combine(DataPath, "Pictures"));
        domain = AppDomain.CreateDomain("Player " + DataPath, null, AppDomain.CurrentDomain.SetupInformation);
        remote = (Remote)domain.CreateInstanceAndUnwrap(typeof(Remote).Assembly.FullName, typeof(Remote).FullName);
    }

    /// <summary>
    /// Typed commands, one a line; what they print.
    /// </summary>
    public string Run(params string[] commands) => remote.Run(commands);

    /// <summary>
    /// Evaluates inside the program; the function must capture nothing.
    /// </summary>
    public T Get<T>(Func<T> read) => (T)remote.Invoke(read, new object[0]);

    public T Get<TArg, T>(Func<TArg, T> read, TArg arg) => (T)remote.Invoke(read, new object[] { arg });

    /// <summary>
    /// Errors and exceptions the engine logged so far.
    /// </summary>
    public string Errors => remote.Errors;

    /// <summary>
    /// From the intro through the first start's title and credits to scene 1 in the given mode.
    /// </summary>
    public string Start(string platform, string mode, string tourEntry = null)
    {
        string output = Run("wait 12", "click Canvas/StartTheExperience/Platform/" + platform, "click Canvas/StartTheExperience/Modes/" + mode);
        if (tourEntry != null)
        {
            output += Run("click Canvas/StartTheExperience/SelectATourMenu/Entries/" + tourEntry + "/Start");
        }
        return output + Run("wait 4");
    }

    public void Dispose()
    {
        AppDomain.Unload(domain);
    }

    sealed class Remote : MarshalByRefObject
    {
        readonly System.Text.StringBuilder errors = new System.Text.StringBuilder();
        Host host;

        public Remote()
        {
            UnityEngine.Application.logMessageReceived += (condition, stack, type) =>
            {
                if (type == UnityEngine.LogType.Error || type == UnityEngine.LogType.Exception)
                {
                    errors.AppendLine(condition);
                }
            };
        }

        /// <summary>
        /// The program starts at the first command, so a test can first put files in place.
        /// </summary>
        Host Host => host ?? (host = new Host());

        public string Errors => errors.ToString();

        public string Run(string[] commands)
        {
            var output = new System.Text.StringBuilder();
            foreach (string line in commands)
            {
                output.Append(Host.Execute(line));
            }
            return output.ToString();
        }

        public object Invoke(Delegate read, object[] args)
        {
            _ = Host;
            return read.DynamicInvoke(args);
        }
    }
}
