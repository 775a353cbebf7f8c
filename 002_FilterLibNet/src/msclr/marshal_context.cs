/*
 * Gathers objects created while marshalling so they can be released together. Disposing the
 * context walks _clean_up_list in order and disposes each entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace msclr
{
	namespace interop
	{
		internal class context_node_base
		{
			public static bool _Needs_Context = true;

			public context_node_base()
			{
			}
		}

		internal class marshal_context : IDisposable
		{
			internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

			public marshal_context()
			{
			}

			private void CleanUp()
			{
				using (LinkedList<object>.Enumerator enumerator = _clean_up_list.GetEnumerator())
				{
					if (enumerator.MoveNext())
					{
						do
						{
							// Entries that do not implement IDisposable give null from the as cast
							// and are skipped.
							IDisposable disposable = enumerator.Current as IDisposable;
							disposable?.Dispose();
						}
						while (enumerator.MoveNext());
					}
				}
			}

			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
			{
				if (A_0)
				{
					CleanUp();
				}
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
	}
}
