/*
 * Tests two client helpers: a resizable circular buffer that must keep first-in-first-out order
 * through wraparound and growth, and the lookup from a screen name's symbol hash back to that
 * screen name. Both tests use only the public members, so any index or hash change must keep these
 * round trips intact.
 */
using System;
using System.Linq;
using LansaLix;
using LansaLix.Ares;
using UnityEngine;
using Xunit;

namespace Ares.Tests
{
    [Collection("ReplayHelper")]
    public class ClientUtilityTests
    {
        [Fact]
        public void TheCircularBufferKeepsItsOrderAcrossTheWrapAndWhenItGrows()
        {
            var buffer = new ResizeableCircularBuffer<int>(3);
            buffer.PushBack(1);
            buffer.PushBack(2);
            buffer.PushBack(3);
            Assert.Equal(1, buffer.PopFront());
            // After one pop the buffer holds 2 and 3, so pushing 4 fills it to its starting size
            // of 3, and pushing 5 makes four items, which forces it to grow while still reading 2,
            // 3, 4, 5 from the front.
            buffer.PushBack(4);
            buffer.PushBack(5);

            Assert.Equal(new[] { 2, 3, 4, 5 }, Enumerable.Range(0, buffer.Count).Select(i => buffer[i]));
            Assert.Equal((2, 5), (buffer.PeekFront(), buffer.PeekBack()));
            // Index 4 is one past the last of four items, and peeking an emptied buffer throws the
            // same IndexOutOfRangeException.
            Assert.Throws<IndexOutOfRangeException>(() => buffer[4]);
            while (!buffer.IsEmpty)
                buffer.PopFront();
            Assert.Throws<IndexOutOfRangeException>(() => buffer.PeekFront());
        }

        [Fact]
        public void AScreenNamesSymbolHashLeadsBackToItAndAnUnknownHashToTheFailureValue()
        {
            int hash = ScreenName.Logbook.GetSymbolHashInt();

            Assert.Equal(ScreenName.Logbook, hash.SymbolHashToScreenName());
            // An unmatched hash yields the fallback passed in, or default(ScreenName) when none is
            // passed.
            Assert.Equal(ScreenName.Pause, 12345.SymbolHashToScreenName(ScreenName.Pause));
            Assert.Equal(default(ScreenName), 12345.SymbolHashToScreenName());
        }
    }
}
