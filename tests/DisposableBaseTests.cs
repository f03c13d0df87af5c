/*
 * Tests for DisposableBase and its static DisposeFields helper. Each test uses a Probe that counts
 * its Dispose calls. The tests expect that fields marked Disposable are disposed exactly once,
 * including items inside nested lists and fields declared on a base class. They also expect that
 * unmarked fields stay untouched and that Disposed is raised once with the object as sender,
 * before any field is disposed.
 */
namespace Torrimex.Toolkit.DisposableBase.Tests
{
	using System;
	using System.Collections.Generic;
	using Xunit;

	public class DisposableBaseTests
	{
		#region Nested Types

		private class Probe : IDisposable
		{
			public int Count;

			public void Dispose()
			{
				Count++;
			}
		}

		/// <summary>
		/// _List starts null so each test can fill it with a chosen mix of items.
		/// </summary>
		private class Holder : DisposableBase
		{
			[Disposable] public Probe _Marked = new Probe();
			[Disposable] public List<Object> _List;
			public Probe _Unmarked = new Probe();
		}

		private class Account : DisposableBase
		{
			[Disposable] private Probe _File;
			[Disposable] protected Probe _Socket;

			public Account(Probe file, Probe socket)
			{
				_File = file;
				_Socket = socket;
			}
		}

		/// <summary>
		/// Savings declares no fields, so its probes are only reachable through Account's private
		/// and protected fields.
		/// </summary>
		private class Savings : Account
		{
			public Savings(Probe file, Probe socket) : base(file, socket)
			{
			}
		}

		/// <summary>
		/// Plain does not derive from DisposableBase, so the static DisposeFields is the only way
		/// its marked field gets disposed.
		/// </summary>
		private class Plain
		{
			[Disposable] public Probe _Marked = new Probe();
			public Probe _Unmarked = new Probe();
		}

		#endregion

		[Fact]
		public void DisposeRaisesDisposedOnceBeforeDisposingMarkedFieldsOnly()
		{
			Probe inList = new Probe();
			Probe nested = new Probe();
			Holder holder = new Holder();
			// The null and the string must be skipped without error, and the inner list must be
			// walked so that nested is disposed.
			holder._List = new List<Object> { inList, null, new List<Object> { nested }, "text" };
			List<Object> senders = new List<Object>();
			// The -1 start shows whether the handler ran; reading 0 there proves Disposed fires
			// before _Marked is disposed.
			int markedCountInHandler = -1;
			holder.Disposed += (sender, e) => { senders.Add(sender); markedCountInHandler = holder._Marked.Count; };

			holder.Dispose();
			// The second call must change nothing: one sender and every count still 1.
			holder.Dispose();

			Assert.Equal(new Object[] { holder }, senders);
			Assert.Equal(0, markedCountInHandler);
			Assert.Equal(1, holder._Marked.Count);
			Assert.Equal(1, inList.Count);
			Assert.Equal(1, nested.Count);
			Assert.Equal(0, holder._Unmarked.Count);
		}

		[Fact]
		public void CloseDisposesAndSkipsRemovedHandler()
		{
			Holder holder = new Holder();
			int kept = 0, removed = 0;
			EventHandler removedHandler = (sender, e) => removed++;
			holder.Disposed += (sender, e) => kept++;
			holder.Disposed += removedHandler;
			// Removing the handler before Close must keep it from running.
			holder.Disposed -= removedHandler;

			holder.Close();

			Assert.Equal(1, kept);
			Assert.Equal(0, removed);
			Assert.Equal(1, holder._Marked.Count);
		}

		[Fact]
		public void DisposeReachesBaseClassPrivateAndProtectedFieldsOnce()
		{
			Probe file = new Probe();
			Probe socket = new Probe();

			new Savings(file, socket).Dispose();

			Assert.Equal(1, file.Count);
			Assert.Equal(1, socket.Count);
		}

		[Fact]
		public void DisposeFieldsDisposesMarkedFieldsOfAPlainClass()
		{
			Plain plain = new Plain();

			DisposableBase.DisposeFields(plain);

			Assert.Equal(1, plain._Marked.Count);
			Assert.Equal(0, plain._Unmarked.Count);
		}
	}
}
