// Stand-in for the simulation server's answers to the trade steps at the city's institutions: L/C,
// insurance, customs, shipping, tax, inspection, certificates and verification
// (shenqingkaizhengWebForm, ForBusinessDigWebForm, ContractUI and the operation processors,
// ASoneWebCtrl). A part of SimServer (SimServer.cs), which hands it each message of a logged-in
// session.
using System.Xml;
using Sydelia.March;
using Sydelia.March.Message.Binary;

namespace Sydelia.StandInServer
{
	public partial class SimServer
	{
		// The reply to a message of this area, or null when it is not one of its own.
		private CommonMessage AnswerTrade(ISession session, CommonMessage message, XmlElement account)
		{
			return null;
		}
	}
}
