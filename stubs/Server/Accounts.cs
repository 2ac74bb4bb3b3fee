// The accounts that the stand-in login server (LoginSite.cs) and simulation server (SimServer.cs)
// check, read from accounts.xml beside the program. An <account> has: user and password (what the
// user types in at login); id (the account id the login reply gives, with which the sessions log
// in); type (2 company, 3 teacher); name; db (String3 of the logon reply: "database[,country,team]");
// conn (a teacher's: the connection string of the 32819 reply; its Data Source names the class's
// database, which the server writes: SimTeacher.cs); refuse (only on an account the simulation
// server refuses: the logon reply's code, 1..11, e.g. 3 = the course has ended).
using System.Xml;

namespace Sydelia.StandInServer
{
	public class Accounts
	{
		private XmlDocument document = new XmlDocument();

		public Accounts(string file)
		{
			document.Load(file);
		}

		// The account whose attribute has the value, or null.
		public XmlElement Find(string attribute, string value)
		{
			foreach (XmlElement account in document.SelectNodes("/accounts/account"))
			{
				if (account.GetAttribute(attribute) == value)
					return account;
			}
			return null;
		}
	}
}
