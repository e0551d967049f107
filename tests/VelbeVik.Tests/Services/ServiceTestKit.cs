using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using SQLite;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities.DataAccess;

namespace VelbeVik.Tests.Services
{
    /// <summary>
    /// A test's stand-in for an interface: every call goes to the handler with the member's name
    /// (get_X for a property) and its arguments.
    /// </summary>
    public class Fake<T> : DispatchProxy
    {
        private Func<string, object[], object> _handler;

        public static T Of(Func<string, object[], object> handler)
        {
            T fake = Create<T, Fake<T>>();
            ((Fake<T>)(object)fake)._handler = handler;
            return fake;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args) => _handler(targetMethod.Name, args);
    }

    /// <summary>
    /// stubs/Backend on a free loopback port (its build output when there is one), stopped on Dispose.
    /// </summary>
    public sealed class BackendServer : IDisposable
    {
        private readonly Process _process;

        public BackendServer()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "VelbeVik.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            var dll = Path.Combine(root, "stubs", "Backend", "bin", "Debug", "net10.0", "Backend.dll");
            var info = File.Exists(dll)
                ? new ProcessStartInfo("dotnet", $"\"{dll}\" --Port 0")
                : new ProcessStartInfo("dotnet", $"run --project \"{Path.Combine(root, "stubs", "Backend")}\" -- --Port 0");
            info.RedirectStandardOutput = true;
            _process = Process.Start(info);
            string line;
            while ((line = _process.StandardOutput.ReadLine()) != null && !line.Contains("listening on "))
            {
            }
            BaseUrl = line.Substring(line.IndexOf("http", StringComparison.Ordinal)).Split(',')[0].Trim() + "/";
        }

        public string BaseUrl { get; }

        public void Dispose()
        {
            _process.Kill(true);
            _process.Dispose();
        }
    }

    /// <summary>
    /// A new SQLite file with the given tables; units of work over it as the factory gives them.
    /// </summary>
    public static class TestDatabase
    {
        public static SQLiteConnection Create(params Type[] tables)
        {
            var connection = new SQLiteConnection(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sqlite"));
            connection.CreateTables(CreateFlags.None, tables);
            return connection;
        }

        public static IUnitOfWorkFactory Factory(SQLiteConnection connection)
        {
            var async = new SQLiteAsyncConnection(connection.DatabasePath);
            return Fake<IUnitOfWorkFactory>.Of((name, args) => new UnitOfWork(async, new DatabaseAccessProviderFactory()));
        }
    }
}
