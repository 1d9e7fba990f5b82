using AppiumServer;
using galsania;
using litsdk;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

// The steps share PhoneLoad's session list and the host's API, as in one host process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// Starts the stand-in server on a free port and connects an Android phone through
    /// ConnectActivity; at the end raises OnExit as the host does, and stops the server.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        protected const string Phone = "手机";
        protected readonly PhoneServer Server;
        protected readonly ActivityContext Context = new ActivityContext();
        protected readonly string ServerPort = FreePort().ToString();

        protected PhoneTest()
        {
            Server = new PhoneServer(int.Parse(ServerPort), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "screen.xml"));
            Server.Start();
            Connect(Phone, PhoneType.Android);
        }

        protected static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        protected void Connect(string name, PhoneType type, string port = null)
        {
            Run(new ConnectActivity { ConfigName = name, PhoneType = type, Port = port ?? ServerPort, DeviceName = "emulator-5554", PlatformVersion = "11", AppPackage = "com.demo", AppActivity = ".Main" });
        }

        protected void Run(ProcessActivity step)
        {
            step.Validate(Context);
            step.Execute(Context);
        }

        protected string LastLine => Server.Lines[Server.Lines.Count - 1];

        public void Dispose()
        {
            API.OnExit?.Invoke();
            Server.Stop();
        }
    }
}
