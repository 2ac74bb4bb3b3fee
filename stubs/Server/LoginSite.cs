// Stand-in for the login server: POST login.aspx as the client's LoginManager.TryLogin sends it,
// body <r><i>user</i><p>password</p><l>line</l></r>, checked against the accounts (Accounts.cs).
// The reply is an <r>: c 0, then where the client goes on: h/p the simulation server, i the
// account id, s/hrs/ass/bks/jb the web sites (here all on this site), t the start time, y the
// account type, hs/ps the audio (media) server (AudioServer.cs, started if it is not yet). A
// failure is <r><c>code</c></r>, which the client shows as "no such account or wrong password" with
// the code: 2 no such user, 3 wrong password.
using System;
using System.Security;
using System.Text;
using System.Xml;

namespace Sydelia.StandInServer
{
	public class LoginSite
	{
		public static byte[] Reply(byte[] body, SimServer sim, string baseUrl)
		{
			XmlDocument request = new XmlDocument();
			request.LoadXml(Encoding.UTF8.GetString(body));
			string user = request.SelectSingleNode("/r/i").InnerText;
			XmlElement account = sim.Accounts.Find("user", user);
			string code = account == null ? "2" : account.GetAttribute("password") != request.SelectSingleNode("/r/p").InnerText ? "3" : "0";
			sim.Write("login " + user + " c=" + code);
			if (code != "0")
				return Encoding.UTF8.GetBytes("<r><c>" + code + "</c></r>");

			string site = baseUrl.TrimEnd('/');
			return Encoding.UTF8.GetBytes(string.Format(
				"<r><c>0</c><h>127.0.0.1</h><p>{0}</p><i>{1}</i><s>{2}</s><hrs>{2}/hr</hrs><ass>{2}/ask</ass><t>{3}</t><y>{4}</y>" +
				"<hs>127.0.0.1</hs><ps>{5}</ps><bks>{2}/baike</bks><jb>{2}/jobs</jb></r>",
				sim.Port, SecurityElement.Escape(account.GetAttribute("id")), site,
				DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), account.GetAttribute("type"), sim.Audio.Port));
		}
	}
}
