/*
 * Declares a callback type taking a ProtocolItem and a string name.
 */
namespace Squid
{    
    public delegate void ProtocolUpdateHandler(ProtocolItem item, string name);
}
