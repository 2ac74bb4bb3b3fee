namespace Sydelia.SimTradeV4.Client.Common
{
    /// <summary>
    /// Message codes of the company registration page (Admin/RegCompanyinfoWebCtrl.cs) and the
    /// camera (Main/CameraForm.cs); the numbers are those of Sydelia.SimTradeV4.MessageId.
    /// </summary>
    public enum OperationCodes
    {
        // The sub-session logon: S0 user, S1 password; Int0 0 = OK.
        RegCompanyinfo = MessageId.LoginSubSession,
        RegCompanyinfoReturn = MessageId.LoginSubSessionReply,
        // Save: S0 the A04 row as XML; reply S1 "0" = OK.
        UpdCompanyinfoAndZq = MessageId.SaveA04,
        UpdCompanyinfoAndZqReturn = MessageId.SaveA04Reply,
        // Finish the registration: S0 A0401, S1 the XML; reply S1 "0" = OK. No code names its
        // value; CompleteReg is the code of that step (also sent by CompanyInfoWebCtrl).
        UpdUserCompanyinfo = MessageId.CompleteReg,
        UpdUserCompanyinfoReturn = MessageId.CompleteRegReply,
        // The server's error reply, S1 the text.
        Failure = MessageId.AdminErr,
        // The photo to the media server: S0 user, B0 the picture; reply Int0 1 = OK.
        UploadPhoto = MessageId.TakeAPhoto,
        UploadPhotoReturn = MessageId.TakeAPhotoReply,
    }
}
