namespace LansaLix
{
    /// <summary>
    /// What a pack or unpack of the generated Fb* structs is done for, handed down to the nested
    /// structs unread; a plain pack passes none.
    /// </summary>
    public interface IFlatBufferContext
    {
    }
}
