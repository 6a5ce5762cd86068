namespace Remoting
{
    using System;

    /// <summary>
    /// A gadget process: connects to the agent on its channel, asks for an album list
    /// and a photo list, prints each notification the agent sends back, then leaves.
    /// Usage: Gadget.exe [channelName] [APName] [ID] [albumID]
    /// </summary>
    public static class Gadget
    {
        public static int Main(string[] args)
        {
            string channelName = args.Length > 0 ? args[0] : "PhotoShareIPC";
            string apName = args.Length > 1 ? args[1] : "Flickr";
            string id = args.Length > 2 ? args[2] : "me";
            string albumID = args.Length > 3 ? args[3] : "1";

            RemotingInterface remoting = new RemotingCreator().ConnectToService(channelName,
                new Wrapper_Function((sender, msg) => Console.WriteLine("notification: " + msg)));
            if (remoting == null)
            {
                Console.WriteLine("no agent on " + channelName);
                return 1;
            }
            Console.WriteLine("GetAlbumList: " + remoting.GetAlbumList(apName, id, id, "0"));
            Console.WriteLine("GetPhotoList: " + remoting.GetPhotoList(apName, id, id, albumID, "0"));
            remoting.DeleteConnection();
            return 0;
        }
    }
}
