// Stand-in for the audio (media) server that the login reply names (/r/hs, /r/ps; LoginSite.cs): the
// client's camera window (Main/CameraForm.cs) opens a Sydelia.March session to it and sends the photo
// without logging in first: UploadPhoto (36867: String0 the account id, Bytes0 the picture) -> 36868
// (Int0 1 stored, 0 not: an unknown account or no picture). The picture is kept with the simulation
// server's media (SimServer.Media, "<account id>-photo.bmp"), which its web site serves under /media/.
using System.Net;
using System.Net.Sockets;
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.March.Server;

namespace Sydelia.StandInServer
{
	public class AudioServer
	{
		private readonly SessionListener listener;
		private readonly SimServer sim;
		public readonly int Port;

		// Listens on 127.0.0.1 at the port (0: any free port).
		public AudioServer(SimServer sim, int port)
		{
			this.sim = sim;
			if (port == 0)
			{
				TcpListener free = new TcpListener(IPAddress.Loopback, 0);
				free.Start();
				port = ((IPEndPoint)free.LocalEndpoint).Port;
				free.Stop();
			}
			Port = port;
			listener = new SessionListener(IPAddress.Loopback, port);
			listener.SessionAccepted += delegate(object sender, SessionEventArgs e)
			{
				e.Session.MessageReceived += Received;
			};
			listener.Start();
		}

		private void Received(object sender, SessionEventArgs e)
		{
			CommonMessage message = (CommonMessage)e.Message;
			sim.Write("audio: " + message.String0 + " " + message.Id);
			if (message.Id != 36867)
			{
				sim.Write("audio: no answer for " + message.Id);
				return;
			}
			CommonMessage reply = new CommonMessage(36868);
			if (sim.Accounts.Find("id", message.String0 ?? "") != null && message.Bytes0 != null && message.Bytes0.Length > 0)
			{
				sim.Media[message.String0 + "-photo.bmp"] = message.Bytes0;
				reply.Int0 = 1;
			}
			e.Session.Send(reply);
		}
	}
}
