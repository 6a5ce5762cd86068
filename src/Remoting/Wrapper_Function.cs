/*
 * Delegate type that ConnectToService requires for the caller-supplied notification handler.
 */
namespace Remoting
{
    public delegate void Wrapper_Function(object sender, object msg);
    
}
