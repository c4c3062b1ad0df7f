/*
 * Typed front ends over two shared replay helpers, one per primitive type. Each passes the entry
 * type tag, the value by ref, a method that writes the value and a lambda that reads it back.
 * RecPlayPrimitiveValue also gets the caller's expectToFind and verify flags, and its bool result
 * is returned unchanged. RecPlayPrimitiveValueIfChanged also gets a previous value and returns
 * nothing. In each pair the writer and the read call must name the same type, e.g. RecPlayUInt
 * pairs WriteUInt with ReadUInt32; otherwise the value read back would not match what was written.
 */
namespace LansaLix.ReplaySystem
{
	public partial class Replay
	{
        /// <summary>
        /// expectToFind and verify are not looked at here; they go straight to the helper, which
        /// alone decides what they mean.
        /// </summary>
        private bool RecPlayBool(ReplayEntryType type, ref bool value, bool expectToFind, bool verify)
        {
            // The read sits in a lambda, so it runs only if and when the helper calls it, not on
            // every call of this method.
            return RecPlayPrimitiveValue(type, ref value, WriteBool, () => reader.ReadBoolean(), expectToFind, verify);
        }

        private bool RecPlayByte(ReplayEntryType type, ref byte value, bool expectToFind, bool verify)
        {
            return RecPlayPrimitiveValue(type, ref value, WriteByte, () => reader.ReadByte(), expectToFind, verify);
        }

        private bool RecPlayInt(ReplayEntryType type, ref int value, bool expectToFind, bool verify)
        {
            return RecPlayPrimitiveValue(type, ref value, WriteInt, () => reader.ReadInt32(), expectToFind, verify);
        }

        private bool RecPlayUInt(ReplayEntryType type, ref uint value, bool expectToFind, bool verify)
        {
            return RecPlayPrimitiveValue(type, ref value, WriteUInt, () => reader.ReadUInt32(), expectToFind, verify);
        }

        private bool RecPlayLong(ReplayEntryType type, ref long value, bool expectToFind, bool verify)
        {
            return RecPlayPrimitiveValue(type, ref value, WriteLong, () => reader.ReadInt64(), expectToFind, verify);
        }

        private bool RecPlayULong(ReplayEntryType type, ref ulong value, bool expectToFind, bool verify)
        {
            return RecPlayPrimitiveValue(type, ref value, WriteULong, () => reader.ReadUInt64(), expectToFind, verify);
        }

        private bool RecPlayFloat(ReplayEntryType type, ref float value, bool expectToFind, bool verify)
        {
            return RecPlayPrimitiveValue(type, ref value, WriteFloat, () => reader.ReadSingle(), expectToFind, verify);
        }

        private bool RecPlayDouble(ReplayEntryType type, ref double value, bool expectToFind, bool verify)
        {
            return RecPlayPrimitiveValue(type, ref value, WriteDouble, () => reader.ReadDouble(), expectToFind, verify);
        }

        /// <summary>
        /// The string must not be null; RecPlayNullableString() takes null.
        /// </summary>
        private bool RecPlayString(ReplayEntryType type, ref string value, bool expectToFind, bool verify)
        {
            return RecPlayPrimitiveValue(type, ref value, WriteString, () => reader.ReadString(), expectToFind, verify);
        }

        /// <summary>
        /// The caller must keep valuePrev alive between calls. It goes by ref and the helper may
        /// change it, so a fresh local on each call would lose whatever it held.
        /// </summary>
        private void RecPlayBoolIfChanged(ReplayEntryType type, ref bool value, ref bool valuePrev)
        {
            RecPlayPrimitiveValueIfChanged(type, ref value, ref valuePrev, WriteBool, () => reader.ReadBoolean());
        }

        private void RecPlayByteIfChanged(ReplayEntryType type, ref byte value, ref byte valuePrev)
        {
            RecPlayPrimitiveValueIfChanged(type, ref value, ref valuePrev, WriteByte, () => reader.ReadByte());
        }

        private void RecPlayIntIfChanged(ReplayEntryType type, ref int value, ref int valuePrev)
        {
            RecPlayPrimitiveValueIfChanged(type, ref value, ref valuePrev, WriteInt, () => reader.ReadInt32());
        }

        private void RecPlayLongIfChanged(ReplayEntryType type, ref long value, ref long valuePrev)
        {
            RecPlayPrimitiveValueIfChanged(type, ref value, ref valuePrev, WriteLong, () => reader.ReadInt64());
        }

        private void RecPlayFloatIfChanged(ReplayEntryType type, ref float value, ref float valuePrev)
        {
            RecPlayPrimitiveValueIfChanged(type, ref value, ref valuePrev, WriteFloat, () => reader.ReadSingle());
        }

        private void RecPlayDoubleIfChanged(ReplayEntryType type, ref double value, ref double valuePrev)
        {
            RecPlayPrimitiveValueIfChanged(type, ref value, ref valuePrev, WriteDouble, () => reader.ReadDouble());
        }
	}
}
