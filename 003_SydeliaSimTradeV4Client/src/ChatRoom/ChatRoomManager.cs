/*
 * Keeps one chat-room connection per process and turns its server messages into events for the
 * chat window. A timer with a 3-second interval reconnects when there is no started session.
 * Otherwise it sends a member-count check and, while a chat window is open, a request for new chat
 * lines. The connect sequence is Session_Started raising Connecting and validating the account,
 * then a zero REPLYACCOUNT raising Connected and sending the room-entry check, whose
 * ROOMLOADRESULT decides whether the user is in, the room is full, or the session is dropped.
 * hasPendingOperation is set when a request goes out and cleared by most replies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sydelia.March;
using Message = Sydelia.March.Message;

namespace Sydelia.SimTradeV4.Client.ChatRoom
{
    public class ChatRoomManager : IChatRoomManager, Common.ISessionUser
    {
        #region Singleton

        /// <summary>
        /// The nested class holds the single instance; the runtime creates its static field on
        /// first use of Instance, and the private constructor keeps other code from making more.
        /// </summary>
        class Nested
        {
            internal static readonly ChatRoomManager instance = new ChatRoomManager();
        }

        public static ChatRoomManager Instance
        {
            get
            {
                return Nested.instance;
            }
        }

        #endregion //Singleton
        private IChatUI m_chatUI = null;
        private Utility.ThreadTimer timer = null;
        /// <summary>
        /// Only configures the timer; nothing here opens a session, so the first connection comes
        /// from a timer tick or an explicit Run.
        /// </summary>
        private ChatRoomManager() 
        {
            this.timer = new SimTradeV4.Client.Utility.ThreadTimer();
            this.timer.Interval = 3000;
            this.timer.Elapsed += new Utility.ThreadTimer.ElapsedDelegate(this.Timer_Elapsed);
        }

        private void Timer_Elapsed()
        {
            //创建会话链接
            if ((null == session) || (false == session.IsStarted))
            {
                // Covers both the first connection and the state after Stop has cleared session,
                // so a dropped room is rejoined on the next tick.
                this.Run();
            }
            else
            {
                //发送核对人数，心跳检测
                Message.Binary.CommonMessage message = new Message.Binary.CommonMessage((int)MessageType.ROOMVERIFYPOPLE);
                Common.SessionHelper.Send(session, message);

                // Chat lines are only polled while a chat window exists; the member-count message
                // goes out on every tick as a heartbeat.
                if (m_chatUI != null)
                {
                    Message.Binary.CommonMessage chatMessage = new Message.Binary.CommonMessage((int)MessageType.CHAT_REQUEST_CMD);
                    Common.SessionHelper.Send(session, chatMessage);
                }
            }
        }

        #region 事件

        /// <summary>
        /// Backing delegates for the events below; each stays null until a handler is added, and
        /// each On method checks for null, so raising with no subscribers does nothing.
        /// </summary>
        private ConnectingEventHandler connectingEvent = null;
        private ConnectedEventHandler connectedEvent = null;
        private ChatRoomFullDelegate chatRoomFullEvent = null;
        private RequestedOnlineListEventHandler requestOnlineListEvent = null;
        private ChatInfoArrivedEventHandler chatInfoArrivedEvent = null;
        private ClosedEventHandler closedEvent;
        private ChatRoomMemberCountArrivedHandler chatRoomMemberCountArrivedEvent;
        private ChaterLeaveEventHandler chaterLeaveEvent;

        public event ConnectingEventHandler Connecting
        {
            add
            {
                connectingEvent += value;
            }
            remove
            {
                connectingEvent -= value;
            }
        }

        private void OnConnecting()
        {
            if (null != connectingEvent)
            {
                connectingEvent();
            }
        }

        public event ConnectedEventHandler Connected
        {
            add
            {
                connectedEvent += value;
            }
            remove
            {
                connectedEvent -= value;
            }
        }

        private void OnConnected()
        {
            if (null != connectedEvent)
            {
                connectedEvent();
            }
        }

        public event ChatRoomFullDelegate ChatRoomFull
        {
            add
            {
                chatRoomFullEvent += value;
            }
            remove
            {
                chatRoomFullEvent -= value;
            }
        }

        private void OnChatRoomFull()
        {
            if (null != chatRoomFullEvent)
            {
                chatRoomFullEvent();
            }
        }

        public event RequestedOnlineListEventHandler UpdateOnlineList
        {
            add
            {
                requestOnlineListEvent += value;
            }
            remove
            {
                requestOnlineListEvent -= value;
            }
        }

        private void OnUpdateOnlineList(string onlineList, int type)
        {
            if (null != requestOnlineListEvent)
            {
                requestOnlineListEvent(onlineList,type);
            }
        }

        public event ChatInfoArrivedEventHandler ChatInfoArrived
        {
            add
            {
                chatInfoArrivedEvent += value;
            }
            remove
            {
                chatInfoArrivedEvent -= value;
            }
        }

        private void OnChatInfoArrived(ChatInfo chatInfo)
        {
            if (null != chatInfoArrivedEvent)
            {
                chatInfoArrivedEvent(chatInfo);
            }
        }

        /// <summary>
        /// Notifies that the room is closed.
        /// </summary>
        public event ClosedEventHandler Closed
        {
            add
            {
                closedEvent += value;
            }
            remove
            {
                closedEvent -= value;
            }
        }

        private void OnClosed()
        {
            if (null != closedEvent)
            {
                closedEvent();
            }
        }

        public event ChatRoomMemberCountArrivedHandler ChatRoomMemberCountArrived
        {
            add
            {
                chatRoomMemberCountArrivedEvent += value;
            }

            remove
            {
                chatRoomMemberCountArrivedEvent -= value;
            }
        }

        private void OnChatRoomMemberCountArrived(int count)
        {
            if(null != chatRoomMemberCountArrivedEvent)
            {
                chatRoomMemberCountArrivedEvent(count);
            }
        }

        public event ChaterLeaveEventHandler ChaterLeave
        {
            add
            {
                chaterLeaveEvent += value;
            }

            remove
            {
                chaterLeaveEvent -= value;
            }
        }

        private void OnChaterLeave(string account)
        {
            if(null != chaterLeaveEvent)
            {
                chaterLeaveEvent(account);
            }
        }
        #endregion

        /// <summary>
        /// 接到连接成功事件
        /// </summary>
        public void Session_Started(object sender, SessionEventArgs e)
        {
            this.OnConnecting();
            // The pending flag is passed by reference so the helper can mark the account check as
            // outstanding; the REPLYACCOUNT case in Session_MessageReceived continues the
            // sequence.
            Common.SessionHelper.ValidateAccount(e.Session, ref this.hasPendingOperation, (int)MessageType.ROOMVERIFYPOPLE);
        }
        #region 会话处理
        private ISession session = null;
        private Queue chatInfoQueue = new Queue();
        /// <summary>
        /// True while a request sent by this class awaits its reply; the reply cases below reset
        /// it, except CLOSEDCHATROOM, CHAT_LEAVE and CHAT_REPONSE_ROOMVERIFYPOPLE.
        /// </summary>
        private bool hasPendingOperation = false;

        /// <summary>
        /// 接到消息事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Session_MessageReceived(object sender, SessionEventArgs e)
        {
            try
            {
                // Any exception during handling, including a message that is not a CommonMessage,
                // is passed to ProcessException instead of escaping to the session.
                Sydelia.March.Message.Binary.CommonMessage revMessage = e.Message as Sydelia.March.Message.Binary.CommonMessage;

                switch (revMessage.Id)
                {
                    case (int)MessageType.ROOMLOADRESULT:
                        this.hasPendingOperation = false;
                        // Int0 0 forwards String0 as the online list with type 1; 1 raises
                        // ChatRoomFull and then stops the session; any other value stops it
                        // without an event.
                        switch (revMessage.Int0)
                        {
                            case 0:

                                this.OnUpdateOnlineList(revMessage.String0, 1);

                                break;

                            case 1:
                                //聊天室满员了
                                OnChatRoomFull();
                                this.Stop();
                                break;

                            default:
                                //其他原因退出
                                this.Stop();
                                break;
                        }
                        break;

                    case (int)MessageType.CHAT_RESPONSE_ADD:
                        this.hasPendingOperation = false;                        

                        this.OnUpdateOnlineList(revMessage.String0,1);

                        break;

                    case (int)MessageType.CHAT_RESPONSE_CMD:
                        this.hasPendingOperation = false;

                        ChatInfo chat_info = new ChatInfo();
                        chat_info.message = revMessage.String0;
                        chat_info.time = revMessage.String1;
                        
                        // Each chat line is both kept in the queue and handed to ChatInfoArrived
                        // listeners.
                        chatInfoQueue.Enqueue(chat_info);
                        this.OnChatInfoArrived(chat_info);

                        break;
                    case (int)MessageType.CLOSEDCHATROOM:
                        // Uses type 0, where the entry and add replies use type 1, so listeners
                        // can tell the two updates apart.
                        this.OnUpdateOnlineList(revMessage.String0, 0);
                        break;
                    case (int)MessageType.SETROOMVERIFYPOPLE:
                        {
                            this.hasPendingOperation = false;
                            this.OnChatRoomMemberCountArrived(revMessage.Int0);
                            break;
                        }
                    case (int)MessageType.CHAT_LEAVE:
                        {
                            this.OnChaterLeave(revMessage.String0);
                            break;
                        }
                    case (int)MessageType.CHAT_REPONSE_ROOMVERIFYPOPLE:
                        {
                            this.OnChatRoomMemberCountArrived(revMessage.Int0);
                            break;
                        }
                    case (int)MessageType.REPLYACCOUNT:
                        {
                            // A nonzero reply to the account check raises nothing and sends
                            // nothing, leaving the session open without entering the room.
                            if(0 == revMessage.Int0)
                            {
                                this.OnConnected();
                                this.hasPendingOperation = true;
                                //重新发送进入聊天室确认消息
                                Message.Binary.CommonMessage pendingMessage = new Message.Binary.CommonMessage((int)MessageType.ROOMVERIFYPOPLE);
                                Common.SessionHelper.Send(e.Session, pendingMessage);
                            }
                            break;
                        }
                }
            }
            catch (System.Exception ex)
            {
                Common.SessionHelper.ProcessException(ex);
            }

        }

        public void Session_Closed(object sender, SessionEventArgs e)
        {
            // Listeners are told first, then the handlers are detached, then session is cleared so
            // the next timer tick reconnects.
            this.OnClosed();
            Common.SessionHelper.UnLoadEvent(e.Session, this);
            this.Stop();
        }

        //会话中出现异常
        public void Session_ExceptionCaught(object sender, ExceptionEventArgs e)
        {
            Common.SessionHelper.ProcessException(e.Cause);
        }

        #endregion

        /// <summary>
        /// 开始会话
        /// </summary>
        public void Run()
        {
            // Stopping an existing session first keeps at most one session held by this manager.
            if (null != session)
            {
                this.Stop();
            }
            session = Common.SessionHelper.Start(this);
        }

        /// <summary>
        /// 停止会话
        /// </summary>
        public void Stop()
        {
            // Once session is null, the timer treats the room as disconnected.
            Common.SessionHelper.Stop(session);
            //停止接收
            session = null;
        }

        public void SendChatInfo(ChatInfo chatInfo)
        {
            // Cleared again when the server answers with CHAT_RESPONSE_ADD.
            this.hasPendingOperation = true;
            Message.Binary.CommonMessage message = new Message.Binary.CommonMessage((int)MessageType.CHAT_REQUEST_ADD);
            message.String0 = chatInfo.message;
            Common.SessionHelper.Send(session, message);
        }

        public void ShowUI()
        {
            // The window is created once and reused until it reports DisposeUI; its two events
            // drive the enter and leave messages.
            if (null == m_chatUI)
            {
                m_chatUI = new ChatRoomForm();
                m_chatUI.DisposeUI += new DisposeUIEventHandler(ChatUI_DisposeUI);
                m_chatUI.LoadCompleted += new LoadCompletedEventHandler(ChatUI_LoadCompleted);                
            }

            m_chatUI.ShowUI();
        }

        void ChatUI_DisposeUI()
        {
            // The null check makes a repeated DisposeUI do nothing, so the leave message goes out
            // once per window.
            if ((null != this.m_chatUI))
            {
                //退出聊天室
                this.m_chatUI.DisposeUI -= new DisposeUIEventHandler(ChatUI_DisposeUI);
                this.m_chatUI.LoadCompleted -= new LoadCompletedEventHandler(ChatUI_LoadCompleted);
                this.m_chatUI = null;

                this.LeaveChatRoom();
            }
        }

        private void LeaveChatRoom()
        {
            //发送退出通知消息
            Message.Binary.CommonMessage pendingMessage = new Message.Binary.CommonMessage((int)MessageType.CHATROOMLEAVE);
            pendingMessage.String0 = ApplicationManager.Instance.Account.Username;
            Common.SessionHelper.Send(session, pendingMessage);
        }

        /// <summary>
        /// Sent each time a window reports that it has loaded, carrying the current user name.
        /// </summary>
        void ChatUI_LoadCompleted()
        {
            //发送消息到服务器
            Message.Binary.CommonMessage message = new Message.Binary.CommonMessage((int)MessageType.ORDERSETROOMLOADRESULT);
            message.String0 = ApplicationManager.Instance.Account.Username;
            Common.SessionHelper.Send(session, message);
        }
    }
}
