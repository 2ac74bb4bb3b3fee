/*
 * SimClock is a lazily created singleton that keeps the offset between the local clock and a
 * server time. It converts "now plus offset" into simulation time through TimeMachine and raises
 * TimeChanged once a second after Start is called. MessageId is a table of integer message codes,
 * with some alternative names for codes. Base64 converts between strings and Base64 text using
 * UTF-8. The check-docs behaviors first apply their own preconditions to a contract's operation.
 * They then hand a list of required document types to CheckDocsMachine through CheckHelper, which
 * writes the outcome into a shared OperationResult.
 */
namespace Sydelia.SimTradeV4.Client.Utility {
    public class SimClock {
        private SimClockEventHandler timeChanged;
        /// <summary>
        /// Offset added to the local clock to get server time. For example, a server time of
        /// 10:00:05 given when the local clock reads 10:00:00 stores +5 s, so a local 10:30:00 is
        /// reported as 10:30:05.
        /// </summary>
        private System.TimeSpan clientServerTimeSpan;
        /// <summary>
        /// Created and configured in the constructor but only started by Start, so no TimeChanged
        /// events fire before Start.
        /// </summary>
        private System.Timers.Timer timer;
        public System.DateTime CurrentSysTime {
            get {
                // The offset is reapplied on every read, so changing the local clock after Start
                // also moves this value.
                return System.DateTime.Now.Add(clientServerTimeSpan);
            }
        }
        public System.DateTime CurrentSimTime {
            get {
                // Same server-time estimate as CurrentSysTime, passed through TimeMachine to get
                // simulation time.
                return Sydelia.SimTradeV4.Common.Utility.TimeMachine.Instance.GetSimTime(System.DateTime.Now.Add(clientServerTimeSpan));
            }
        }
        public System.DateTime ServerTime {
            set {
                // Only re-bases the offset. Unlike Start, it does not start the timer.
                clientServerTimeSpan = value - System.DateTime.Now;
            }
        }
        public event SimClockEventHandler TimeChanged {
            // Synchronized on an instance accessor locks the SimClock object itself, so concurrent
            // subscribe and unsubscribe calls do not lose handlers.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                timeChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                timeChanged -= value;
            }
        }
        /// <summary>
        /// Protected so that callers go through Instance. Ticks every 1000 ms and repeats until
        /// stopped.
        /// </summary>
        protected SimClock() {
            timer = new System.Timers.Timer();
            timer.Interval = 1000d;
            timer.AutoReset = true;
            timer.Elapsed += new System.Timers.ElapsedEventHandler(CalcCurrentDateTime);
        }
        public void Start(System.DateTime serverTime) {
            // Recomputes the offset on each call. Calling Start again re-bases the clock without
            // creating a second timer.
            clientServerTimeSpan = serverTime - System.DateTime.Now;
            timer.Start();
        }
        private void CalcCurrentDateTime(object sender, System.Timers.ElapsedEventArgs e) {
            try {
                // Uses SignalTime, the moment the tick was raised, rather than a fresh read of the
                // clock. No SynchronizingObject is set, so this runs on a thread-pool thread and
                // handlers must marshal to any UI thread themselves.
                System.DateTime simTime = Sydelia.SimTradeV4.Common.Utility.TimeMachine.Instance.GetSimTime(e.SignalTime.Add(clientServerTimeSpan));
                OnTimeChanged(new SimClockEventArgs(simTime));
            } catch (System.Exception) {
                // Any exception, whether from GetSimTime or from a subscriber, stops all further
                // ticks until Start is called again.
                timer.Stop();
            }
        }
        private void OnTimeChanged(SimClockEventArgs e) {
            // With no subscribers the tick is simply dropped.
            if (timeChanged != null) {
                timeChanged.Invoke(this, e);
            }
        }
        public static SimClock Instance {
            get {
                // The first read triggers Nested's static constructor. The CLR runs it once, so
                // every caller gets the same SimClock.
                return SimClock.Nested.instance;
            }
        }
        private class Nested {
            internal static readonly SimClock instance;
            /// <summary>
            /// The explicit static constructor keeps creation deferred until instance is first
            /// touched, rather than at an earlier point the runtime might choose.
            /// </summary>
            static Nested() {
                instance = new SimClock();
            }
            public Nested() {
            }
        }
    }
}
namespace Sydelia.SimTradeV4 {
    /// <summary>
    /// These are const fields, so their values are compiled into calling assemblies, and changing
    /// one requires rebuilding those callers. A reply code is not always its request code plus one:
    /// AddC02 is 33289 but AddC02Reply is 33296, so reply codes should be looked up here rather
    /// than computed.
    /// </summary>
    public class MessageId {
        public const int Login = 34305;
        public const int LoginManager = 34311;
        public const int LoginReply = 34306;
        public const int LoginSubSession = 34309;
        public const int LoginSubSessionReply = 34310;
        public const int LoginDetailInformation = 34321;
        public const int LoginDetailInformationReply = 34322;
        public const int GetTime = 34312;
        public const int GetTimeReply = 34313;
        public const int GetGoodsList = 34336;
        public const int GetGoodsListReply = 34337;
        public const int BuyGoods = 34338;
        public const int BuyGoodsReply = 34339;
        public const int SellGoods = 34340;
        public const int SellGoodsReply = 34341;
        public const int StressTestLogin = 34433;
        public const int StressTestLoginReply = 34434;
        public const int StressTestLoginSubSession = 34437;
        public const int StressTestLoginSubSessionReply = 34438;
        public const int StressTestOperation = 34439;
        public const int StressTestOperationReply = 34440;
        public const int KeepAlive = 34448;
        public const int ProcessProhibited = 34450;
        public const int GetOnlineStatistics = 62977;
        public const int GetOnlineStatisticsReply = 62978;
        public const int ToDoList = 35073;
        public const int ToDoListReply = 35074;
        public const int SendMessage = 32771;
        public const int SetC0215 = 32772;
        public const int NewInsureDoc = 33537;
        public const int NewInsureDocReply = 33538;
        public const int SaveDoc = 33539;
        public const int SaveDocReply = 33540;
        public const int DelDoc = 33541;
        public const int DelDocReply = 33542;
        public const int AddDoc = 33544;
        public const int AddDocReply = 33545;
        public const int SaveDoc_M07 = 33543;
        public const int SaveDoc_M07_GaiZhang = 33552;
        public const int GetIsMatch = 33553;
        public const int GetIsMatchReply = 33554;
        public const int CheckDoc = 33555;
        public const int CheckDocReply = 33556;
        public const int Kill = 36863;
        public const int QueryA01 = 33025;
        public const int QueryA01Reply = 33026;
        public const int SaveA01 = 33027;
        public const int SaveA01Reply = 33028;
        public const int GetA01 = 33029;
        public const int GetA01Reply = 33030;
        public const int DelA01 = 33031;
        public const int DelA01Reply = 33032;
        public const int AdminErr = 33033;
        public const int GetA04 = 33040;
        public const int GetA04Reply = 33041;
        public const int SaveA04 = 33046;
        public const int SaveA04Reply = 33047;
        public const int GetM01OfUserID = 33281;
        public const int GetM01OfUserIDReply = 33282;
        public const int GetA0438OfA0401 = 33283;
        public const int GetA0438OfA0401Reply = 33284;
        public const int AddM01 = 33285;
        public const int AddM01Reply = 33286;
        public const int ModifyM01 = 33287;
        public const int ModifyM01Reply = 33288;
        public const int AddC02 = 33289;
        public const int AddC02Reply = 33296;
        public const int SendC02 = 33297;
        public const int SendC02Reply = 33298;
        public const int DeleteC02 = 33299;
        public const int DeleteC02Reply = 33300;
        public const int CheckYuSuan = 33301;
        public const int CheckYuSuanReply = 33302;
        public const int QiCaoHeTong = 33303;
        public const int QiCaoHeTongReply = 33304;
        public const int SendHeTong = 33305;
        public const int SendHeTongReply = 33312;
        public const int RefuseHeTong = 33313;
        public const int RefuseHeTongReply = 33314;
        public const int AcceptHeTong = 33315;
        public const int AcceptHeTongReply = 33316;
        public const int CompleteReg = 33319;
        public const int CompleteRegReply = 33320;
        public const int ShenQinKaiZheng = 33317;
        public const int ShenQinKaiZhengReply = 33318;
        public const int LingZheng = 33321;
        public const int LingZhengReply = 33328;
        public const int TouBao = 33329;
        public const int TouBaoReply = 33330;
        public const int HeXiaoBeiAn = 33331;
        public const int HeXiaoBeiAnReply = 33332;
        public const int SongHuo = 33333;
        public const int SongHuoReply = 33334;
        public const int JiaoDan = 33335;
        public const int JiaoDanReply = 33336;
        public const int FuKuan = 33337;
        public const int FuKuanReply = 33344;
        public const int YaHui = 33345;
        public const int YaHuiReply = 33346;
        public const int QuHuiDanJu = 33347;
        public const int QuHuiDanJuReply = 33348;
        public const int JieHui = 33349;
        public const int JieHuiReply = 33350;
        public const int ChengDui = 33361;
        public const int ChengDuiReply = 33362;
        public const int DeleteM01 = 33351;
        public const int DeleteM01Reply = 33352;
        public const int ZhiFuYunFei = 33353;
        public const int ZhiFuYunFeiReply = 33360;
        public const int SuoPei = 33363;
        public const int SuoPeiReply = 33364;
        public const int QuYinKui = 33048;
        public const int QuYinKuiReply = 33049;
        public const int JoinChatRoom = 32784;
        public const int RequestOnlineList = 32785;
        public const int UpdateOnlineList = 32786;
        public const int SendChatInfo = 32787;
        public const int ChatInfoArrived = 32788;
        public const int JoinChatRoomReply = 32819;
        public const int RequestOnlineCount = 32820;
        public const int RequestOnlineCountReply = 32864;
        public const int LeaveChatRoom = 32865;
        public const int LeaveChatRoomNotification = 32866;
        public const int LeaveChatRoomReply = 32867;
        public const int RequestOnlineListReply = 32868;
        public const int SendMail = 32789;
        public const int SendMailReply = 32790;
        public const int UpdateMail = 32792;
        public const int RequestCreateGeneralAccount = 32800;
        public const int RequestCreateGeneralAccountReply = 32801;
        public const int RequestMoneyType = 32802;
        public const int RequestMoneyTypeReply = 32803;
        public const int ValidateDaiKuanMoney = 32804;
        public const int ValidateDaiKuanMoneyReply = 32805;
        public const int RequestDaiKuan = 32806;
        public const int RequestDaiKuanReply = 32807;
        public const int ProcessDaiKuan = 32816;
        public const int RequestHuanDai = 32817;
        public const int RequestHuanDaiReply = 32818;
        public const int RequestHeXiaoDan = 32821;
        public const int RequestHeXiaoDanReply = 32822;
        public const int DeclareVerify = 32823;
        public const int DeclareVerifyReply = 32824;
        public const int CheckProduct = 32825;
        public const int CheckProductReply = 32832;
        public const int RequestExportHeXiaoDan = 32833;
        public const int RequestExportHeXiaoDanReply = 32834;
        public const int DoExportShouHuiHeXiao = 32835;
        public const int DoExportShouHuiHeXiaoReply = 32836;
        public const int DoExportShenBao = 32880;
        public const int DoExportShenBaoReply = 32881;
        public const int DoOperationNotification = 32837;
        public const int OperationClearUpByClient = 32838;
        public const int OperationClearUpByClientReply = 32839;
        public const int TiHuoByHaiGuan = 32840;
        public const int TiHuoByHaiGuanReply = 32841;
        public const int BLJKHXBABySAFE = 32848;
        public const int BLJKHXBABySAFEReply = 32849;
        public const int SuoYaoFaPiao = 32850;
        public const int SuoYaoFaPiaoReply = 32851;
        public const int DHL = 32852;
        public const int DHLReply = 32853;
        public const int SaveYuSuan = 32854;
        public const int SaveYuSuanReply = 32855;
        public const int SyncDatabase = 32856;
        public const int SyncDatabaseReply = 32857;
        public const int RequestSQLConn = 32808;
        public const int RequestSQLConnReply = 32809;
        /// <summary>
        /// A few values are shared by two names. TgetSQLConn and RequestHuanDaiReply are both
        /// 32818, and TgetSQLConnReply and JoinChatRoomReply are both 32819, so a received id alone
        /// cannot tell those names apart.
        /// </summary>
        public const int TgetSQLConn = 32818;
        public const int TgetSQLConnReply = 32819;
        public const int MailErrorCode_Test = 32791;
        public const int AcceptM32 = 34561;
        public const int AcceptM32Reply = 34562;
        public const int RefusalM32 = 34563;
        public const int RefusalM32Reply = 34564;
        public const int CharteringShip = 34565;
        public const int CharteringShipReply = 34566;
        public const int ZhongCaiMail = 32882;
        public const int ZhongCaiMailReply = 32883;
        public const int ChuKouBaoGuan = 34567;
        public const int ChuKouBaoGuanReply = 34568;
        public const int ChuKouTuiShui = 34585;
        public const int ChuKouTuiShuiReply = 34592;
        public const int JinKouBaoGuan = 34569;
        public const int JinKouBaoGuanReply = 34576;
        public const int JinKouJiaoShui = 34577;
        public const int JinKouJiaoShuiReply = 34578;
        public const int QuTiDan = 34579;
        public const int QuTiDanReply = 34580;
        public const int QuTiHuoDan = 34581;
        public const int QuTiHuoDanReply = 34582;
        public const int ReadMessage = 34583;
        public const int ReadMessageReply = 34584;
        public const int Advertising = 34593;
        public const int AdvertisingReply = 34594;
        public const int RecordErrLog = 34595;
        public const int StartRecord = 36864;
        public const int StartRecordReply = 36865;
        public const int TrainTargetReply = 36866;
        public const int TakeAPhoto = 36867;
        public const int TakeAPhotoReply = 36868;
        public const int GetVoice2 = 36869;
        public const int RecordOver = 36870;
        // Other names that some callers use for codes above.
        public const int CommonNack = AdminErr;
        public const int LoginAck = LoginReply;
        public const int VerifyAccountReply = LoginSubSessionReply;
        public const int MSG_UPDATE_M01 = DeleteM01;
        public const int MSG_RESULT_MANAGER_M01 = DeleteM01Reply;
        public const int NormalBankOperation_CheckProduct = CheckProduct;
        public const int cCheckProductReply = CheckProductReply;
        public MessageId() {
        }
    }
}
namespace Sydelia.SimTradeV4.Client.Utility {
    public class Base64 {
        /// <summary>
        /// A null or malformed input makes FromBase64String throw, and the method then returns "".
        /// An empty result therefore means either empty input or a failure. For example, "YWI="
        /// decodes to the bytes 0x61 0x62, giving "ab".
        /// </summary>
        public static string DecodeBase64String(string base64String) {
            try {
                byte[] bytes = System.Convert.FromBase64String(base64String);
                return System.Text.Encoding.UTF8.GetString(bytes);
            } catch (System.Exception) {
                return "";
            }
        }
        /// <summary>
        /// For example, "ab" becomes the bytes 0x61 0x62 and then "YWI=". A null input throws
        /// inside GetBytes and yields "", the same result as encoding "".
        /// </summary>
        public static string EncodeBase64String(string toBeEncodedString) {
            try {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(toBeEncodedString);
                return System.Convert.ToBase64String(bytes);
            } catch (System.Exception) {
                return "";
            }
        }
        public Base64() {
        }
    }
}
namespace Sydelia.SimTradeV4.Client.OperationLogic.CheckDocsBehavior {
    public abstract class CheckDocsBehaviorBase : ICheckDocsBehavior {
        /// <summary>
        /// Implementations report their outcome only through result. A failure branch is expected
        /// to set Result and Cause and then return.
        /// </summary>
        public abstract void CheckDocs(IOperationData data, ref OperationResult result);
        /// <summary>
        /// Returns whether CheckDocsMachine reported 0 for docList against docs. On success only
        /// Result and Tag are written. On failure Tag is left untouched and Cause is filled in
        /// instead.
        /// </summary>
        protected bool CheckHelper(string docList, DocType[] docs, string tag, ref OperationResult result) {
            CheckDocsResult checkResult = CheckDocsMachine.Check(docList, docs);
            if (checkResult.Result == 0) {
                result.Result = OTResult.Success;
                result.Tag = tag;
                return true;
            }
            result.Result = OTResult.Fail;
            result.Cause.Title = null;
            result.Cause.Title = "X13";
            result.Cause.Content = "108";
            result.Cause.Grade = 0;
            return false;
        }
        protected CheckDocsBehaviorBase() {
        }
    }
    public class CMTCCheckDocsBehavior : CheckDocsBehaviorBase {
        public override void CheckDocs(IOperationData data, ref OperationResult result) {
            // The as cast yields null for any other IOperationData type, and the next line would
            // then throw. Callers must pass an OperationDataBase.
            Sydelia.SimTradeV4.Client.OperationLogic.OperationData.OperationDataBase operationData = data as Sydelia.SimTradeV4.Client.OperationLogic.OperationData.OperationDataBase;
            string contractNo = operationData.M0101;
            int operationNo = operationData.OperationNo;
            string[] productsNo;
            DocType[] requiredDocs;
            DocType[] docs = new DocType[1];
            docs[0] = DocType.化学材料申请鉴定表;
            // Fails early when the document is already on the operation and DocIsReadOnly reports
            // true for type 63. Both conditions are needed; a document that exists but is editable
            // continues on to the checks below.
            if (CheckDocsMachine.Contain(contractNo, operationNo, docs) && CheckDocsMachine.DocIsReadOnly(operationData.M0101, operationData.OperationNo, 63)) {
                result.Result = OTResult.Fail;
                result.Cause.Title = "X6";
                result.Cause.Content = "110";
                result.Cause.Grade = 0;
                return;
            }
            productsNo = OperationHelper.GetProductsNo(operationData.M0101, operationData.OperationNo);
            // Only null is treated as "no products". The first element is read next, so a non-null
            // result is relied on to have at least one entry.
            if (productsNo == null) {
                result.Result = OTResult.Fail;
                result.Cause.Title = null;
                result.Cause.Content = "合同中没有产品。";
                result.Cause.Grade = 0;
                return;
            }
            // Only the first product is loaded and inspected. Any further products on the contract
            // do not affect this check.
            ProductInfo.Prepare(productsNo[0]);
            try {
                // The entry at index 10, the eleventh position, must be 'Y' for the check to
                // continue.
                if (!ProductInfo.报检单相关[10].Equals('Y')) {
                    result.Result = OTResult.Fail;
                    result.Cause.Title = "X6";
                    result.Cause.Content = "111";
                    result.Cause.Grade = 0;
                    return;
                }
            } catch {
                result.Result = OTResult.Fail;
                result.Cause.Title = null;
                result.Cause.Content = string.Format("B0418当前长度为:{0},数据库长度19位。", ProductInfo.报检单相关.Length);
                result.Cause.Grade = 0;
                return;
            }
            // Replaces the single-entry array used for the read-only test with the full list of
            // documents that must be present.
            docs = new DocType[3];
            docs[0] = DocType.商业发票;
            docs[1] = DocType.装箱单;
            docs[2] = DocType.化学材料申请鉴定表;
            requiredDocs = docs;
            // The bool returned is ignored here, because CheckHelper has already written either
            // success with this tag or failure into result.
            CheckHelper(operationData.DanJuList, requiredDocs, "货物运输条件鉴定书", ref result);
        }
        public CMTCCheckDocsBehavior() {
        }
    }
}
