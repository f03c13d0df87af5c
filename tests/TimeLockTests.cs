/*
 * Tests TimeLock.Try on a plain object gate. One test has a second thread hold the gate to force a
 * timeout with a fixed message, then retakes the freed gate. The other checks that Dispose exits
 * the monitor.
 */
namespace Torrimex.Toolkit.DisposableBase.Tests
{
	using System;
	using System.Threading;
	using Xunit;

	public class TimeLockTests
	{
		[Fact]
		public void TryTimesOutWhileHeldAndSucceedsOnceReleased()
		{
			Object gate = new Object();
			TimeSpan wait = TimeSpan.FromMilliseconds(300);
			ManualResetEventSlim held = new ManualResetEventSlim();
			ManualResetEventSlim release = new ManualResetEventSlim();
			Thread holder = new Thread(() =>
			{
				using (TimeLock.Try(gate, wait))
				{
					held.Set();
					release.Wait();
				}
			});
			holder.Start();
			// Waiting here ensures the holder thread already owns the gate before the contended
			// Try.
			held.Wait();

			Exception timeout = Assert.ThrowsAny<Exception>(() => TimeLock.Try(gate, wait));
			Assert.Equal("Time out on lock.", timeout.Message);

			release.Set();
			holder.Join();
			using (TimeLock.Try(gate, wait))
			{
				// Monitor.IsEntered reports only on the calling thread, so this confirms this
				// thread owns the gate.
				Assert.True(Monitor.IsEntered(gate));
			}
		}

		[Fact]
		public void TryWithDefaultTimeTakesAFreeLockAndDisposeReleasesIt()
		{
			Object gate = new Object();

			IDisposable timeLock = TimeLock.Try(gate);
			Assert.True(Monitor.IsEntered(gate));

			timeLock.Dispose();
			Assert.False(Monitor.IsEntered(gate));
		}
	}
}
