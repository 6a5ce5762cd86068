// Stand-in for SNSAgent.exe, the agent process that answers the gadgets' requests from
// social-network sites. Those sites can't be reached here, so this agent only publishes
// its request handler through RemotingCreator, counts the connected gadgets, answers each
// request by raising the notification events with the request's name and arguments, and
// ends soon after the last gadget has left.
namespace Remoting
{
    using System;
    using System.Threading;

    /// <summary>
    /// The agent's request handler, called by the gadgets through RemotingInterface.
    /// </summary>
    public class SNSAgentHandler : MarshalByRefObject, RemotingInterface
    {
        private int connections;

        public int Connections
        {
            get { return connections; }
        }

        public event PhotoGadgetGotMsgEventHandler OnPhotoGadgetGotMsgEvent;
        public event SNSGadgetGotMsgEventHandler OnSNSGadgetGotMsgEvent;
        public event PhotoShareGotMsgEventHandler OnPhotoShareGotMsgEvent;
        public event GadgetBoxGotMsgEventHandler OnGadgetBoxGotMsgEvent;
        public event SNSPBSettingsGotMsgEventHandler OnSNSPBSettingsGotMsgEvent;
        public event SNSBarSettingsGotMsgEventHandler OnSNSBarSettingsGotMsgEvent;
        public event FirstRunWizardGotMsgEventHandler OnFirstRunWizardGotMsgEvent;

        public void AddConnection() { Interlocked.Increment(ref connections); }
        public void DeleteConnection() { Interlocked.Decrement(ref connections); }

        /// <summary>
        /// Raises every notification event that has subscribers with a message
        /// made from the request's name and arguments.
        /// </summary>
        private bool Notify(string request, params object[] args)
        {
            string msg = request + "(" + string.Join(", ", args) + ")";
            OnPhotoGadgetGotMsgEvent = Raise(OnPhotoGadgetGotMsgEvent, msg);
            OnSNSGadgetGotMsgEvent = Raise(OnSNSGadgetGotMsgEvent, msg);
            OnPhotoShareGotMsgEvent = Raise(OnPhotoShareGotMsgEvent, msg);
            OnGadgetBoxGotMsgEvent = Raise(OnGadgetBoxGotMsgEvent, msg);
            OnSNSPBSettingsGotMsgEvent = Raise(OnSNSPBSettingsGotMsgEvent, msg);
            OnSNSBarSettingsGotMsgEvent = Raise(OnSNSBarSettingsGotMsgEvent, msg);
            OnFirstRunWizardGotMsgEvent = Raise(OnFirstRunWizardGotMsgEvent, msg);
            return true;
        }

        /// <summary>
        /// Calls each subscriber; one whose gadget has gone is dropped.
        /// </summary>
        private T Raise<T>(T handler, string msg) where T : Delegate
        {
            if (handler != null)
            {
                foreach (Delegate subscriber in handler.GetInvocationList())
                {
                    try
                    {
                        subscriber.DynamicInvoke(this, msg);
                    }
                    catch (Exception)
                    {
                        handler = (T)Delegate.Remove(handler, subscriber);
                    }
                }
            }
            return handler;
        }

        public bool GetAlbumList(string APName, string ID, string targetID, string protocolID) { return Notify("GetAlbumList", APName, ID, targetID, protocolID); }
        public bool GetPhotoList(string APName, string ID, string targetID, string albumID, string protocolID) { return Notify("GetPhotoList", APName, ID, targetID, albumID, protocolID); }
        public bool SetAccount(string APName, string account, string password, string spacename, string uid, string protocolID, bool IsCleanAll) { return Notify("SetAccount", APName, account, password, spacename, uid, protocolID, IsCleanAll); }
        public bool RefreshUserStatus(string APName, string ID, string targetID, string protocolID) { return Notify("RefreshUserStatus", APName, ID, targetID, protocolID); }
        public bool CheckUserStatus() { return Notify("CheckUserStatus"); }
        public bool GetFriendInfo(string APName, string ID, string targetID, string protocolID) { return Notify("GetFriendInfo", APName, ID, targetID, protocolID); }
        public bool PostNewEntry(string APName, string ID, string targetID, string protocolID, string Title, string Description, string AlbumID, string PhotoPath) { return Notify("PostNewEntry", APName, ID, targetID, protocolID, Title, Description, AlbumID, PhotoPath); }
        public bool PostNewAlbum(string APName, string ID, string targetID, string protocolID, string AlbumTitle, string AlbumDescription, string PhotoTitle, string PhotoDescription, string PhotoPath) { return Notify("PostNewAlbum", APName, ID, targetID, protocolID, AlbumTitle, AlbumDescription, PhotoTitle, PhotoDescription, PhotoPath); }
        public bool DeleteAccount(string APName, string ID) { return Notify("DeleteAccount", APName, ID); }
        public bool DeleteAllAccount(string APName) { return Notify("DeleteAllAccount", APName); }
        public void RefreshUINotifier() { Notify("RefreshUINotifier"); }
        public void RefreshUINotifier(string type, string index) { Notify("RefreshUINotifier", type, index); }
        public void RefreshIconNotifier() { Notify("RefreshIconNotifier"); }
        public void GetTotalContent(string APName, string ID, string targetID, string protocolID) { Notify("GetTotalContent", APName, ID, targetID, protocolID); }
        public void GetFriendTotalContent(string APName, string ID, string targetID, string protocolID) { Notify("GetFriendTotalContent", APName, ID, targetID, protocolID); }
        public void StopSNSGadgetUpdate() { Notify("StopSNSGadgetUpdate"); }
        public void ClearRequestList() { Notify("ClearRequestList"); }
        public void BackupSNSAccount() { Notify("BackupSNSAccount"); }
        public void RecoverSNSAccount() { Notify("RecoverSNSAccount"); }
        public void PopupLogoutFlickr(string APName) { Notify("PopupLogoutFlickr", APName); }
        public void GetUserInfo(string APName, string ID, string targetID, string protocolID) { Notify("GetUserInfo", APName, ID, targetID, protocolID); }

        /// <summary>
        /// Keeps the handler alive while no request comes.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    public static class SNSAgent
    {
        /// <summary>
        /// Publishes the handler, then ends once no gadget is connected.
        /// </summary>
        public static void Main()
        {
            SNSAgentHandler handler = new SNSAgentHandler();
            new RemotingCreator().CreateServerRemoting(handler, typeof(RemotingInterface));
            do
            {
                Thread.Sleep(3000);
            }
            while (handler.Connections > 0);
        }
    }
}
