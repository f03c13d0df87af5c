/*
 * Shows the two helpers in use. A Connection derived from DisposableBase is disposed, which
 * reports its Disposed event and the disposal of its marked fields. Then the main thread holds a
 * TimeLock on a gate while a second thread tries the same gate with a 200 ms limit and prints the
 * message of any exception.
 */
namespace Torrimex.Toolkit.DisposableBase.Example
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Threading;

	public class Program
	{
		#region Nested Types

		private class Part : IDisposable
		{
			private readonly string _Name;

			public Part(string name)
			{
				_Name = name;
			}

			public void Dispose()
			{
				Console.WriteLine(_Name + " disposed");
			}
		}

		private class Connection : DisposableBase
		{
			[Disposable] public MemoryStream _Stream = new MemoryStream();
			[Disposable] private List<IDisposable> _Parts = new List<IDisposable> { new Part("header"), new Part("body") };
		}

		#endregion

		public static void Main()
		{
			Connection connection = new Connection();
			connection.Disposed += (sender, e) => Console.WriteLine("Disposed raised");
			connection.Dispose();
			// MemoryStream.CanRead turns false once the stream is disposed, so this prints true
			// only if Dispose reached the public marked field.
			Console.WriteLine("stream disposed: " + !connection._Stream.CanRead);

			Object gate = new Object();
			using (TimeLock.Try(gate))
			{
				Thread other = new Thread(() =>
				{
					try
					{
						using (TimeLock.Try(gate, TimeSpan.FromMilliseconds(200)))
						{
						}
					}
					catch (Exception e)
					{
						Console.WriteLine("second thread: " + e.Message);
					}
				});
				other.Start();
				// Joining inside the using keeps the gate held for the second thread's whole life,
				// so its 200 ms attempt cannot enter the lock.
				other.Join();
			}
		}
	}
}
