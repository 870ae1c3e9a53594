namespace Squid
{
    /// <summary>
    /// One change in a layout's undo history, able to undo and redo itself.
    /// </summary>
    public abstract class ProtocolItem
    {
        public abstract void Undo();

        public abstract void Redo();
    }
}
