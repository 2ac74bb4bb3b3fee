// Stand-in for the simulation server's answers to contracts (HeTongWebCtrl) and documents
// (DocListWebCtrl, AddDocWebForm, M00): drafting, saving, sealing, sending, accepting and refusing. A
// part of SimServer (SimServer.cs), which hands it each message of a logged-in session.
using System.Xml;
using Sydelia.March;
using Sydelia.March.Message.Binary;

namespace Sydelia.StandInServer
{
	public partial class SimServer
	{
		// The reply to a message of this area, or null when it is not one of its own.
		private CommonMessage AnswerDocuments(ISession session, CommonMessage message, XmlElement account)
		{
			return null;
		}
	}
}
