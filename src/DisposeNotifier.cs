/*
 * Implements the dispose pattern with a Disposed event: an explicit Dispose cleans managed and
 * unmanaged resources and raises the event, while the finalizer cleans only unmanaged ones.
 */
namespace Cytera.Mesa
{
	using System;
	
	public class DisposeNotifier : IDisposeNotifier, IDisposable
	{
		private bool _IsDisposed;
		
		public bool IsDisposed
		{
			get { return _IsDisposed; }
		}
		
		public event EventHandler Disposed;
		
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// The IsDisposed check makes repeat calls do nothing. On the finalizer path (disposing
		/// false), managed cleanup and the event are skipped.
		/// </summary>
		protected void Dispose(bool disposing)
		{
			if (!this.IsDisposed)
			{
				if (disposing)
				{
					this.DisposeManagedResources();
					this.OnDisposed(EventArgs.Empty);
				}
				this.DisposeUnmanagedResources();
			}
			_IsDisposed = true;
		}
		
		protected virtual void DisposeManagedResources()
		{
		}
		
		protected virtual void DisposeUnmanagedResources()
		{
		}
		
		protected void OnDisposed(EventArgs e)
		{
			if (this.Disposed != null) { this.Disposed(this, e); }
		}
		
		~DisposeNotifier()
		{
			this.Dispose(false);
		}
	}
}
