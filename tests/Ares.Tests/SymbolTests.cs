/*
 * Checks how symbol tables and name lists map names to symbols and hash codes. It covers entries
 * found by a symbol built from the same name, misses that return the caller's default, and indexes
 * and names recovered from hash codes.
 */
using LansaLix;
using Xunit;

namespace Ares.Tests
{
    public class SymbolTests
    {
        private enum Color { Red, Green, Blue }

        [Fact]
        public void ATableFindsAnEntryByTheSymbolBuiltFromItsName()
        {
            var table = new CoreSymbolTable<string>(false);
            table.AddName("sword", "a sword");
            table.Add(new CoreSymbol("shield"), "a shield");

            // A symbol built from the name reaches the entry whether it was added by name or by
            // symbol, and so does CoreSymbolName's value below.
            Assert.True(table.TryGetValue(new CoreSymbol("sword"), out var sword, null));
            Assert.Equal("a sword", sword);
            Assert.True(table.TryGetValue(new CoreSymbolName("shield").value, out var shield, null));
            Assert.Equal("a shield", shield);

            Assert.Equal(2, table.GetTableDisplayList().Length);
            // The second argument is returned when the hash is absent; once added, bow takes index
            // 2, after sword and shield in insertion order.
            Assert.Equal(-1, table.IndexOfSymbolHashCode(new CoreSymbol("bow").value, -1));
            table.AddName("bow", "a bow");
            Assert.Equal(new[] { "a sword", "a shield", "a bow" }, table.GetTableDisplayList());
            Assert.Equal(2, table.IndexOfSymbolHashCode(new CoreSymbol("bow").value, -1));
        }

        [Fact]
        public void AMissGivesTheCallersDefault()
        {
            var table = new CoreSymbolTable<Color>();
            Assert.False(table.TryGetValue(new CoreSymbol("Purple"), out var color, Color.Blue));
            Assert.Equal(Color.Blue, color);
            // Nothing was added, yet Green is found, so the parameterless table for an enum is
            // already filled from its member names.
            Assert.True(table.TryGetValue(new CoreSymbol("Green"), out color, Color.Blue));
            Assert.Equal(Color.Green, color);
        }

        [Fact]
        public void ANameListIndexesItsSymbolsAndFallsBackToTheirNames()
        {
            var list = new CoreSymbolNameList();
            list.Init(new[] { "One", "Two" });
            int hash = list.GetSymbolHashCode(1);

            Assert.Equal(1, list.FindSymbolHashCodeListIndex(hash));
            Assert.Equal("Two", list.FindSymbolHashCodeName(hash));
            // Index 2 is past the two names and gives 0 rather than throwing; an unknown hash
            // gives invalidIndex.
            Assert.Equal(0, list.GetSymbolHashCode(2));
            Assert.Equal(CoreSymbolNameList.invalidIndex, list.FindSymbolHashCodeListIndex(12345));
            Assert.Equal(new[] { "One", "Two" }, list.GetSymbolDisplayList());
        }
    }
}
