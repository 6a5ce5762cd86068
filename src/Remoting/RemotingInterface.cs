using System;

namespace Remoting
{
    #region Declare Event Handlers

    /// <summary>
    /// Defines the method that will handle the PhotoGadget notification event.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="msg">The parameters of the notification event.</param>
    public delegate void PhotoGadgetGotMsgEventHandler(Object sender, Object msg);

    /// <summary>
    /// Handles the SNSGadget notification event. Like every handler here it has the parameters of
    /// Wrapper_Function, so ConnectToService can wrap the caller's delegate in it. Sender and msg
    /// cross the IPC channel, so they must be serializable or MarshalByRefObject.
    /// </summary>
    public delegate void SNSGadgetGotMsgEventHandler(Object sender, Object msg);

    /// <summary>
    /// Defines the method that will handle the PhotoShare notification event.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="msg">The parameters of the notification event.</param>
    public delegate void PhotoShareGotMsgEventHandler(Object sender, Object msg);

    /// <summary>
    /// Defines the method that will handle the GadgetBox notification event.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="msg">The parameters of the notification event.</param>
    public delegate void GadgetBoxGotMsgEventHandler(Object sender, Object msg);

    /// <summary>
    /// Defines the method that will handle the SNSPBSettings notification event.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="msg">The parameters of the notification event.</param>
    public delegate void SNSPBSettingsGotMsgEventHandler(Object sender, Object msg);

    /// <summary>
    /// Defines the method that will handle the SNSBarSettings notification event.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="msg">The parameters of the notification event.</param>
    public delegate void SNSBarSettingsGotMsgEventHandler(Object sender, Object msg);

    /// <summary>
    /// Defines the method that will handle the FirstRunWizard notification event.
    /// </summary>
    /// <param name="sender">The object that raised the event.</param>
    /// <param name="msg">The parameters of the notification event.</param>
    public delegate void FirstRunWizardGotMsgEventHandler(Object sender, Object msg);

    #endregion

    /// <summary>
    /// This interface defines a set of methods can be called by the other
    /// process concurrently. It also defines a set of notification events
    /// fired by the other process.
    /// </summary>
    public interface RemotingInterface
    {
        /// <summary>
        /// Every member is a call across the channel and can throw RemotingException when the
        /// server is gone. ConnectToService calls AddConnection once, after the event subscription
        /// succeeded.
        /// </summary>
        void AddConnection();
        void DeleteConnection();

        /// <summary>
        /// [SNS Gadget] [PhotoShare Dialog] [Gadget Box]
        /// SNS gadget calls this function for getting the album list.
        /// </summary>
        /// <param name="APName">Fetch data from its SNS site</param>
        /// <param name="ID">asking function SNS account ID</param>
        /// <param name="targetID">asking target SNS account ID</param>
        /// <returns>success or not</returns>
        bool GetAlbumList(string APName, string ID, string targetID, string protocolID);

        /// <summary>
        /// [SNS Gadget] [PhotoShare Dialog] [Gadget Box]
        /// SNS gadget calls this function for getting the photo list.
        /// </summary>
        /// <param name="APName">Fetch data from its SNS site</param>
        /// <param name="ID">asking function SNS account ID</param>
        /// <param name="targetID">asking target SNS account ID</param>
        /// <param name="albumID">album ID</param>
        /// <returns>success or not</returns>
        bool GetPhotoList(string APName, string ID, string targetID, string albumID, string protocolID);

        /// <summary>
        /// [SNS Gadget] [PhotoShare Dialog] [Gadget Box]
        /// SNS gadget calls this function for authenticating the account.
        /// </summary>
        /// <param name="APName">Fetch data from its SNS site</param>
        /// <param name="account">authenticated account</param>
        /// <param name="password">password</param>
        /// <param name="spacename">subdomain</param>
        /// <param name="uid">UID</param>
        /// <returns>success or not</returns>
        bool SetAccount(string APName, string account, string password, string spacename, string uid, string protocolID, bool IsCleanAll);

        /// <summary>
        /// [SNS Gadget] [PhotoShare Dialog] [Gadget Box]
        /// SNS gadget calls this function for checking the current user status
        /// </summary>
        /// <param name="APName">Fetch data from its SNS site</param>
        /// <param name="ID">asking function SNS account ID</param>
        /// <param name="targetID">asking target SNS account ID</param>
        /// <returns>success or not</returns>
        bool RefreshUserStatus(string APName, string ID, string targetID, string protocolID);

        /// <summary>
        /// [SNS Gadget] [PhotoShare Dialog] [Gadget Box]
        /// Check user status before executing other request
        /// </summary>
        /// <returns>success or not</returns>
        bool CheckUserStatus();

        /// <summary>
        /// [SNS Gadget] [PhotoShare Dialog] [Gadget Box]
        /// Refresh friend information before executing other request
        /// </summary>
        /// <returns>success or not</returns>
        bool GetFriendInfo(string APName, string ID, string targetID, string protocolID);

        /// <summary>
        /// [PhotoShare Dialog]
        /// PhotoShare dialog calls this function for uploading photo to SNS site.
        /// </summary>
        /// <param name="APName">Fetch data from its SNS site</param>
        /// <param name="ID">asking function SNS account ID</param>
        /// <param name="targetID">asking target SNS account ID</param>
        /// <param name="Title">photo title</param>
        /// <param name="Description">photo description</param>
        /// <param name="AlbumID">slecte album ID</param>
        /// <param name="PhotoPath">local photo path</param>
        /// <returns></returns>
        bool PostNewEntry(string APName, string ID, string targetID, string protocolID, string Title, string Description, string AlbumID, string PhotoPath);

        /// <summary>
        /// [PhotoShare Dialog]
        /// Create a new album in SNS site.
        /// </summary>
        /// <param name="APName">Fetch data from its SNS site</param>
        /// <param name="ID">asking function SNS account ID</param>
        /// <param name="targetID">asking target SNS account ID</param>
        /// <param name="AlbumTitle">Album title</param>
        /// <param name="AlbumDescription">Album description</param>
        /// <param name="PhotoTitle">Photo title</param>
        /// <param name="PhotoDescription">Photo description</param>
        /// <param name="PhotoPath">photo file path</param>
        /// <returns>success or not</returns>
        bool PostNewAlbum(string APName, string ID, string targetID, string protocolID, string AlbumTitle, string AlbumDescription, string PhotoTitle, string PhotoDescription, string PhotoPath);

        /// <summary>
        /// [PhotoShare Dialog] 
        /// [SNS Gadget Option Panel]
        /// Delete accounts according to the APName and ID.
        /// </summary>
        /// <param name="APName">SNS APName</param>
        /// <param name="ID">choosed account</param>
        /// <returns>success or not</returns>
        bool DeleteAccount(string APName, string ID);

        /// <summary>
        /// [PhotoShare Dialog]
        /// [SNS Gadget Option Panel]
        /// Delete all accounts of the SNS container.
        /// </summary>
        /// <param name="APName">SNS APName</param>
        /// <returns>success or not</returns>
        bool DeleteAllAccount(string APName);

        /// <summary>
        /// [SNS Gadget]
        /// [Gadget Box]
        /// After having the result from server, it should call this
        /// function for refreshing the view of the gadgets.
        /// </summary>
        void RefreshUINotifier();

        void RefreshUINotifier(string type, string index);

        void RefreshIconNotifier();

        /// <summary>
        /// [SNS Gadget]
        /// Retrieve total number of photos and news in USER WALL
        /// </summary>
        /// <param name="APName">Fetch data from its SNS site</param>
        /// <param name="ID">asking function SNS account ID</param>
        /// <param name="targetID">asking target SNS account ID</param>
        void GetTotalContent(string APName, string ID, string targetID, string protocolID);

        /// <summary>
        /// [SNS Gadget]
        /// Retrieve total number of photos and news of friends 
        /// </summary>
        /// <param name="APName">Fetch data from its SNS site</param>
        /// <param name="ID">asking function SNS account ID</param>
        /// <param name="targetID">asking target SNS account ID</param>
        void GetFriendTotalContent(string APName, string ID, string targetID, string protocolID);

        /// <summary>
        /// [SNS Gadget]
        /// [Photo Dialog]
        /// [Gadget Box]
        /// Stop updating the user status information.
        /// </summary>
        void StopSNSGadgetUpdate();

        void ClearRequestList();

        /// <summary>
        /// [SNS Gadget Option Panel]
        /// </summary>
        void BackupSNSAccount();

        /// <summary>
        /// [SNS Gadget Option Panel]
        /// </summary>
        void RecoverSNSAccount();

        /// <summary>
        /// Any process can ask server to popup Flickr logout dialog
        /// </summary>
        void PopupLogoutFlickr(string APName);

        void GetUserInfo(string APName, string ID, string targetID, string protocolID);

        #region Events

        /// <summary>
        /// ConnectToService subscribes here through a GotMsgEventWrapper when the channel name is
        /// PhotoGadgetIPC. Adding a handler is the first call that reaches the server.
        /// </summary>
        event PhotoGadgetGotMsgEventHandler OnPhotoGadgetGotMsgEvent;

        /// <summary>
        /// Subscribed for channel SNSGadgetIPC.
        /// </summary>
        event SNSGadgetGotMsgEventHandler OnSNSGadgetGotMsgEvent;

        /// <summary>
        /// Subscribed for channel PhotoShareIPC.
        /// </summary>
        event PhotoShareGotMsgEventHandler OnPhotoShareGotMsgEvent;


        /// <summary>
        /// Subscribed for channel GadgetBoxIPC.
        /// </summary>
        event GadgetBoxGotMsgEventHandler OnGadgetBoxGotMsgEvent;


        /// <summary>
        /// Subscribed for channel SNSPBSettingsIPC.
        /// </summary>
        event SNSPBSettingsGotMsgEventHandler OnSNSPBSettingsGotMsgEvent;


        /// <summary>
        /// Subscribed for channel SNSBarSettingsIPC.
        /// </summary>
        event SNSBarSettingsGotMsgEventHandler OnSNSBarSettingsGotMsgEvent;

        /// <summary>
        /// Subscribed for channel FirstRunWizardIPC.
        /// </summary>
        event FirstRunWizardGotMsgEventHandler OnFirstRunWizardGotMsgEvent;
        #endregion

    }
}
