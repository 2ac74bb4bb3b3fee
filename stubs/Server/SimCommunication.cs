// Stand-in for the simulation server's answers to the chat room (ChatRoomManager), the message centre
// (MessageListForm), recording and photos (RecordForm, CameraForm) and arbitration (Arbitration, the
// page ChaXun/Arbitration.aspx). A part of SimServer (SimServer.cs), which hands it each message of a
// logged-in session.
using System.Xml;
using Sydelia.March;
using Sydelia.March.Message.Binary;

namespace Sydelia.StandInServer
{
	public partial class SimServer
	{
		// The reply to a message of this area, or null when it is not one of its own.
		private CommonMessage AnswerCommunication(ISession session, CommonMessage message, XmlElement account)
		{
			return null;
		}

		// A page of this area (SimServer.Page), or null.
		private byte[] PageCommunication(string method, string path, string query, byte[] body, ref string contentType)
		{
			return null;
		}
	}
}
