// Stand-in for the simulation server's answers to the chat room (ChatRoomManager), the message centre
// (MessageListForm), recording and photos (RecordForm, CameraForm) and arbitration (Arbitration, the
// page ChaXun/Arbitration.aspx). A part of SimServer (SimServer.cs), which hands it each message of a
// logged-in session.
//   Chat room (a sub-session that stays open; the ids are the client's MessageType): the room is the
//   chat sessions that have confirmed they are in it (32820, the client's heartbeat, which it also sends
//   after each logon; or 32784 when its window has loaded) and have not left (32865; such a session
//   comes back only with 32784). Each member is known by "<account id>:<company name>" in the online
//   list, the entries joined by ';'. A line (32787) is queued for each other member, who gets it (32788:
//   String0 the line, String1 the time) when its window polls (32785).
//     32820 -> 32864 Int0 the members; one that comes in so gets the list (32786), the others too
//     32784 -> 32819 Int0 0, String0 the list; the others get the list (32786)
//     32787 -> 32786 String0 the list     32785 -> the queued 32788s, then 32868 Int0 the members
//     32865 -> 32867 String0 the list; the others get 32866 String0 the account id that left
//   ReadMessage 34583 (String1 C0202) -> 34584: Int0 0 and the account's message marked read (C0215 1),
//     or Int0 1, String0 why not.
//   The recording (36865: Bytes0 the WAV sound, Bytes1 the photos as a JPEG, or none) -> 36870 RecordOver:
//     Int0 0 stored in Media ("<id>-voice.wav", "<id>-video.jpg"), or 1 and String0 why not.
//   Arbitration ZhongCaiMail 32882 (String0 M0102, String1 M0103) -> 32883: Int0 0, the fee (ArbitrationFee
//     in the company's currency, A0425) paid from its account (A08, a ledger entry A09, R01), a notice (C02)
//     to the company and to the other party; or Int0 1..4 and String0 the refusal: no such business, not
//     that business's party, already asked, not enough money.
//   The photos taken by the camera come to the audio server (AudioServer.cs), which is started when it is
//   first asked for (Audio: by Program at its start, else by the first login; AudioPort is its port, 0 for
//   any free port).
// Web pages: ChaXun/Arbitration.aspx (the arbitration request form; its query's values are encoded, and
// the page does not need them) and media/<name> (what Media holds).
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text;
using System.Xml;
using Sydelia.March;
using Sydelia.March.Message.Binary;

namespace Sydelia.StandInServer
{
	public partial class SimServer
	{
		public const double ArbitrationFee = 1000;

		// The recordings and photos that have come in, by name.
		public readonly Hashtable Media = Hashtable.Synchronized(new Hashtable());
		// The audio server's port, before Audio starts it (0: any free port).
		public int AudioPort;
		private AudioServer audio;

		private class ChatMember
		{
			public ISession Session;
			public string Id, Entry;
			public bool Left;
			// The lines for this member, each { line, time }, until its window polls.
			public readonly Queue Lines = new Queue();
		}

		// Session -> its ChatMember; the members in the room, in the order they came.
		private readonly Hashtable chatSessions = new Hashtable();
		private readonly ArrayList chatRoom = new ArrayList();

		// The audio server (AudioServer.cs), started when it is first asked for.
		public AudioServer Audio
		{
			get
			{
				lock (Media)
				{
					if (audio == null)
						audio = new AudioServer(this, AudioPort);
					return audio;
				}
			}
		}

		// The reply to a message of this area, or null when it is not one of its own.
		private CommonMessage AnswerCommunication(ISession session, CommonMessage message, XmlElement account)
		{
			string id = account.GetAttribute("id");
			switch (message.Id)
			{
				case 32820:	// RequestOnlineCount (heartbeat) -> 32864: the members
				case 32784:	// JoinChatRoom -> 32819: joined, the online list
				case 32787:	// SendChatInfo -> 32786: the online list
				case 32785:	// RequestOnlineList (poll) -> the lines for it, then 32868: the members
				case 32865:	// LeaveChatRoom -> 32867: the online list
					lock (chatRoom)
						return AnswerChat(session, message, id);

				case 34583:	// ReadMessage -> 34584
				{
					CommonMessage reply = new CommonMessage(34584);
					if (Execute("UPDATE C02 SET C0215 = 1, C0220 = @0 WHERE C0201 = @1 AND C0202 = @2 AND C0228 = 0", Now, id, Number(message.String1)) == 0)
					{
						reply.Int0 = 1;
						reply.String0 = "该信息不存在。";
					}
					return reply;
				}

				case 36865:	// the recording -> 36870 RecordOver
				{
					CommonMessage reply = new CommonMessage(36870);
					byte[] voice = message.Bytes0;
					if (voice == null || voice.Length < 44 || Encoding.ASCII.GetString(voice, 0, 4) != "RIFF" || Encoding.ASCII.GetString(voice, 8, 4) != "WAVE")
					{
						reply.Int0 = 1;
						reply.String0 = "录音不是 WAV 声音。";
						return reply;
					}
					Media[id + "-voice.wav"] = voice;
					if (message.Bytes1 != null)
						Media[id + "-video.jpg"] = message.Bytes1;
					else
						Media.Remove(id + "-video.jpg");
					Write(string.Format("record {0}: {1} bytes of sound, {2} bytes of photos", id, voice.Length, message.Bytes1 == null ? 0 : message.Bytes1.Length));
					return reply;
				}

				case 32882:	// ZhongCaiMail (arbitration) -> 32883
					lock (Sync.Db)
						return AnswerArbitration(message, id);
			}
			return null;
		}

		private CommonMessage AnswerChat(ISession session, CommonMessage message, string id)
		{
			ChatMember member = (ChatMember)chatSessions[session];
			if (member == null)
			{
				member = new ChatMember();
				member.Session = session;
				member.Id = id;
				DataRow company = Company(id);
				member.Entry = id + ":" + (company != null ? Convert.ToString(company["A0438"]) : Accounts.Find("id", id).GetAttribute("name"));
				chatSessions[session] = member;
				session.Closed += delegate
				{
					lock (chatRoom)
					{
						chatSessions.Remove(session);
						LeaveChat(member);
					}
				};
			}

			CommonMessage reply;
			switch (message.Id)
			{
				case 32820:
					if (!member.Left && !chatRoom.Contains(member))
					{
						JoinChat(member);
						// It has come in without asking for the list (its window may have loaded first).
						CommonMessage list = new CommonMessage(32786);
						list.String0 = OnlineList();
						session.Send(list);
					}
					reply = new CommonMessage(32864);
					reply.Int0 = chatRoom.Count;
					return reply;

				case 32784:
					member.Left = false;
					JoinChat(member);
					reply = new CommonMessage(32819);
					reply.String0 = OnlineList();
					return reply;

				case 32787:
					if (chatRoom.Contains(member))
					{
						string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
						foreach (ChatMember other in chatRoom)
							if (other != member)
								other.Lines.Enqueue(new string[] { message.String0, time });
						Write(string.Format("chat {0}: a line for {1} others", id, chatRoom.Count - 1));
					}
					reply = new CommonMessage(32786);
					reply.String0 = OnlineList();
					return reply;

				case 32785:
					while (member.Lines.Count > 0)
					{
						string[] line = (string[])member.Lines.Dequeue();
						CommonMessage arrived = new CommonMessage(32788);
						arrived.String0 = line[0];
						arrived.String1 = line[1];
						session.Send(arrived);
					}
					reply = new CommonMessage(32868);
					reply.Int0 = chatRoom.Count;
					return reply;

				default:	// 32865
					member.Left = true;
					LeaveChat(member);
					reply = new CommonMessage(32867);
					reply.String0 = OnlineList();
					return reply;
			}
		}

		// Puts the member into the room; the others get the new online list.
		private void JoinChat(ChatMember member)
		{
			if (chatRoom.Contains(member))
				return;
			chatRoom.Add(member);
			Write("chat " + member.Id + " in the room, " + chatRoom.Count + " in all");
			CommonMessage list = new CommonMessage(32786);
			list.String0 = OnlineList();
			SendChat(list, member);
		}

		// Takes the member out of the room; the others are told who left.
		private void LeaveChat(ChatMember member)
		{
			if (!chatRoom.Contains(member))
				return;
			chatRoom.Remove(member);
			member.Lines.Clear();
			Write("chat " + member.Id + " left the room, " + chatRoom.Count + " in all");
			CommonMessage left = new CommonMessage(32866);
			left.String0 = member.Id;
			SendChat(left, member);
		}

		// Sends the message to each member but the one.
		private void SendChat(CommonMessage message, ChatMember but)
		{
			foreach (ChatMember other in chatRoom)
			{
				if (other == but)
					continue;
				try
				{
					other.Session.Send(message);
				}
				catch (InvalidOperationException)
				{
					// Closed meanwhile: its Closed handler takes it out.
				}
			}
		}

		private string OnlineList()
		{
			string[] entries = new string[chatRoom.Count];
			for (int i = 0; i < entries.Length; i++)
				entries[i] = ((ChatMember)chatRoom[i]).Entry;
			return string.Join(";", entries);
		}

		private CommonMessage AnswerArbitration(CommonMessage message, string id)
		{
			CommonMessage reply = new CommonMessage(32883);
			DataRow business = Business(id, message.String0);
			DataRow company = Company(id);
			if (business == null)
			{
				reply.Int0 = 1;
				reply.String0 = "没有这笔业务，不能申请仲裁。";
				return reply;
			}
			string party = Convert.ToString(business["M0103"]);
			if (!string.Equals(party, message.String1, StringComparison.OrdinalIgnoreCase))
			{
				reply.Int0 = 2;
				reply.String0 = "被申请人不是这笔业务的交易对象，不能申请仲裁。";
				return reply;
			}
			if (Rows("SELECT 1 FROM C02 WHERE C0201 = @0 AND C0203 = @1 AND C0212 = @2", id, business["M0102"], "仲裁申请已受理").Rows.Count > 0)
			{
				reply.Int0 = 3;
				reply.String0 = "这笔业务已申请过仲裁，请等待仲裁结果。";
				return reply;
			}
			string currency = company != null ? Convert.ToString(company["A0425"]) : "";
			DataRow account = CompanyAccount(id);
			if (account == null || Convert.ToDouble(account["A0804"]) < ArbitrationFee)
			{
				reply.Int0 = 4;
				reply.String0 = string.Format("账户余额不足，不能支付仲裁费 {0} {1}。", ArbitrationFee, currency);
				return reply;
			}

			Pay(id, account["A0802"], -ArbitrationFee, "仲裁费 " + business["M0102"]);
			Record(id, business["M0102"]);
			string companyName = company != null ? Convert.ToString(company["A0438"]) : id;
			Notify(id, business["M0102"], companyName, "", 2, "仲裁委员会", 0, "仲裁申请已受理", string.Format(
				"您对业务 {0}（{1}）的仲裁申请已受理，已从账户 {2} 收取仲裁费 {3} {4}。", business["M0102"], business["M0104"], account["A0802"], ArbitrationFee, currency));
			DataRow other = Company(party);
			if (other != null)
				Notify(party, 0, Convert.ToString(other["A0438"]), "", 2, "仲裁委员会", 0, "仲裁通知", string.Format("{0}（{1}）已就双方的业务申请仲裁。", companyName, id));
			Write(string.Format("arbitration {0}: business {1} against {2}", id, business["M0102"], party));
			return reply;
		}

		// A page of this area (SimServer.Page), or null.
		private byte[] PageCommunication(string method, string path, string query, ref string contentType)
		{
			if (method == "GET" && path.Equals("/ChaXun/Arbitration.aspx", StringComparison.OrdinalIgnoreCase))
			{
				contentType = "text/html; charset=utf-8";
				return Encoding.UTF8.GetBytes("<html><head><title>仲裁申请</title></head><body>\n" +
					"<h3>仲裁申请</h3>\n<p>贸易纠纷可向仲裁委员会申请仲裁，申请时收取仲裁费 " + ArbitrationFee + "（按公司本币）。</p>\n" +
					"<p>业务编号 <input id=\"M0102\"/> <button onclick=\"window.external.isOK(document.getElementById('M0102').value)\">提交仲裁申请</button></p>\n" +
					"</body></html>");
			}
			if (method == "GET" && path.StartsWith("/media/"))
			{
				byte[] media = (byte[])Media[path.Substring(7)];
				if (media != null)
					contentType = path.EndsWith(".wav") ? "audio/wav" : path.EndsWith(".jpg") ? "image/jpeg" : "image/bmp";
				return media;
			}
			return null;
		}
	}
}
