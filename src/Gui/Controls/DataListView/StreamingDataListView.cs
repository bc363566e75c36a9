/*
 * A data list view that fills itself from an object stream on a worker thread. StartLoad asks the
 * factory for a stream matching the descriptor and the current primary sort column; a private
 * loader reads it in batches of BufferSize and marshals each batch onto the UI thread through
 * Invoke, where it is appended and LoadProgressChanged is raised. LoadStarted and LoadEnded
 * bracket each load, and a successful end applies the descriptor's initial selection once.
 * Stopping aborts the worker and reports a cancelled end; the worker thread field is cleared
 * whenever a load ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Cytera.Mesa.Io;
using System.Windows.Forms;
using System.Threading;

namespace Cytera.Mesa.Gui.Controls.DataListView {
  public class StreamingDataListView : DataListView {
    private IObjectStreamFactory _ObjectStreamFactory;
    private int _BufferSize;
    private Thread _Thread;
    private DataListLoader _DataListLoader;

    public StreamingDataListView(IObjectStreamFactory objectStreamFactory, int bufferSize) {
      _ObjectStreamFactory = objectStreamFactory;
      _BufferSize = bufferSize;
    }

    public IDataListDescriptor DataListDescriptor {
      get { return (_DataListLoader == null ? null : _DataListLoader.DataListDescriptor); }
    }

    public IObjectStreamFactory ObjectStreamFactory {
      get { return _ObjectStreamFactory; }
    }

    public int BufferSize {
      get { return _BufferSize; }
    }

    public bool Loading {
      get { return (_Thread != null && _Thread.IsAlive); }
    }

    public void StartLoad(IDataListDescriptor dataListDescriptor) {
      // A null descriptor is ignored, as is one equal to the descriptor already loading, so
      // repeated requests do not restart the same load.
      if (dataListDescriptor == null || AlreadyLoadingDataList(dataListDescriptor)) {
        return;
      }

      // Set before the running load is stopped, which raises LoadEnded as cancelled for the
      // previous descriptor (or a null one on the first load), and before the list is cleared.
      ReadOnly = dataListDescriptor.DataListReadOnly;

      //Stop my previous
      StopLoad();

      //Clear my stuff
      DataList.Clear();

      // Reading Handle forces the window handle to exist; without it InvokeRequired reports false
      // on the worker thread and SafeInvoke would drop every report.
      IntPtr handle = Handle;

      // An index below zero means no sort column and is passed as a null field; index 2 would pass
      // AllColumns[2].Name, so ordering is done by the stream rather than the view.
      int primaryIndex = DataListViewItemSorter.PrimaryCompareColumnIndex;
      string primarySortField = (primaryIndex >= 0 ? AllColumns[primaryIndex].Name : null);
      SortOrder sortOrder = DataListViewItemSorter.SortOrder;

      _DataListLoader = new DataListLoader(dataListDescriptor, primarySortField, sortOrder, this);
      // The loader keeps its own copy of the descriptor and sort settings, so column changes
      // during a load do not affect it.
      _Thread = new Thread(_DataListLoader.Load);
      _Thread.Name = String.Format("{0} Loader: {1}", this.GetType().Name, dataListDescriptor);
      _Thread.Start();
    }

    /// <summary>
    /// Always reports an end, even if nothing was loading, with Cancelled true; ReportEnded skips
    /// the selection step for cancelled ends, so the descriptor keeps its initial selection for the
    /// next load.
    /// </summary>
    public void StopLoad() {
      StopLoadInternal();

      //Simulate a successful stop load
      RunWorkerCompletedEventArgs e = new RunWorkerCompletedEventArgs(DataListDescriptor, null, true);
      ReportEnded(e);
    }

    /// <summary>
    /// Reloads the last descriptor; StartLoad still ignores this while that same descriptor is
    /// loading.
    /// </summary>
    public void RefreshLoad() {
      if (DataListDescriptor == null) {
        return;
      }

      StartLoad(DataListDescriptor);
    }

    /// <summary>
    /// Only the worker is stopped here; unlike StopLoad no LoadEnded is raised while disposing.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (!IsDisposed) {
        if (disposing) {
          StopLoadInternal();
        }
      }

      base.Dispose(disposing);
    }

    private delegate void LoadDelegate(Object dataListDescriptor, Object sortField, SortOrder sortOrder);
    /// <summary>
    /// Typed delegates let Control.Invoke call the private report methods with their single
    /// argument.
    /// </summary>
    private delegate void ReportStartedDelegate(EventArgs e);
    private delegate void ReportProgressDelegate(ProgressChangedEventArgs e);
    private delegate void ReportEndedDelegate(RunWorkerCompletedEventArgs e);

    #region Aysnchronous Data List Loader

    private class DataListLoader {
      private IDataListDescriptor _DataListDescriptor;
      private String _SortField;
      private SortOrder _SortOrder;
      private StreamingDataListView _ListView;

      public DataListLoader(IDataListDescriptor dataListDescriptor, string sortField, SortOrder sortOrder, StreamingDataListView listView) {
        _DataListDescriptor = dataListDescriptor;
        _SortField = sortField;
        _SortOrder = sortOrder;
        _ListView = listView;
      }

      public IDataListDescriptor DataListDescriptor {
        get { return _DataListDescriptor; }
      }

      /// <summary>
      /// Reads batches until IsEnd reports true. With BufferSize 100 and 250 objects it reports
      /// 100, 100 and 50 items; with exactly 200 the third report carries 0 items.
      /// </summary>
      public void Load() {

        IObjectStream objectStream = null;

        //Callers can handle cancellation if wants to, but currently there are no hooks to do so
        bool cancelled = false;

        Exception exception = null;

        Delegate reportStarted = new ReportStartedDelegate(_ListView.ReportStarted);
        Delegate reportProgress = new ReportProgressDelegate(_ListView.ReportProgress);
        Delegate reportEnded = new ReportEndedDelegate(_ListView.ReportEnded);
        Delegate closeStream = null;

        try {
          //Call on the main thread that this has started
          SafeInvoke(reportStarted, EventArgs.Empty);

          //Create this object stream
          objectStream = _ListView.ObjectStreamFactory.CreateObjectStream(DataListDescriptor, _SortField, _SortOrder);
          // Returning here still runs the finally, which has no stream to close, and skips the end
          // report, so LoadEnded is not raised for this load.
          if (objectStream == null) {
            return;
          }
          // The stream's Dispose is wrapped as a delegate so it can be run on the UI thread
          // through SafeInvoke like the reports.
          closeStream = new MethodInvoker(objectStream.Dispose);

          //Load the items in sets
          bool endReached = false;
          // Both arrays are reused for every batch; Invoke blocks until ReportProgress has
          // returned, so the next batch is not written while the UI thread is still reading the
          // previous one.
          object[] buffer = new object[_ListView.BufferSize];
          object[] bufferParameter = new object[2];
          int totalItemsLoaded = 0;
          // Read once; a null or zero count means the total is unknown and every report carries -1
          // as its percentage.
          int? streamCount = objectStream.Count;

          do {
            int itemsLoaded;
            for (itemsLoaded = 0; itemsLoaded < _ListView.BufferSize; itemsLoaded++) {
              if (objectStream.IsEnd()) {
                endReached = true;
                break;
              }

              buffer[itemsLoaded] = objectStream.ReadObject();
            }

            bufferParameter[0] = buffer;
            bufferParameter[1] = itemsLoaded;

            int percentComplete = -1;
            if (streamCount != null && streamCount > 0) {
              totalItemsLoaded += itemsLoaded;
              // For example 200 of 250 loaded gives 80; Math.Min caps the value at 100 if the
              // stream yields more objects than its Count.
              percentComplete = (int)((((double)totalItemsLoaded) / ((double)streamCount)) * 100.0);
              percentComplete = Math.Min(percentComplete, 100);
            }

            ProgressChangedEventArgs progressChangedEvents = new ProgressChangedEventArgs(percentComplete, bufferParameter);
            SafeInvoke(reportProgress, progressChangedEvents);
          } while (!endReached);
        } catch (ThreadAbortException) {
          //Looks like this is required (MS Qoute: "ThreadAbortException is special in that it cannot be caught and normal code is not run after the catch statement..."
          return;
        } catch (Exception ex) {
          // The failure is kept and delivered as LoadEnded's Error instead of escaping the worker
          // thread, where an unhandled exception would end the process.
          exception = ex;
        } finally {
          //Close the stream, dont want to leave this open
          if (objectStream != null) {
            SafeInvoke(closeStream);
          }
        }

        // cancelled is never set to true here; the descriptor travels as Result so ReportEnded can
        // apply its initial selection.
        RunWorkerCompletedEventArgs runWorkerCompletedEvents = new RunWorkerCompletedEventArgs(DataListDescriptor, exception, cancelled);
        SafeInvoke(reportEnded, runWorkerCompletedEvents);
      }

      /// <summary>
      /// Invoke blocks the worker until the UI thread has run the delegate and returns its result.
      /// When no invoke is required the delegate is not run at all and null is returned.
      /// </summary>
      private Object SafeInvoke(Delegate method, params object[] args) {
        if (_ListView.InvokeRequired) {
          return _ListView.Invoke(method, args);
        } else {
          return null;
        }
      }
    }

    #endregion

    /// <summary>
    /// Sameness is decided by the descriptor's Equals, so descriptors that compare equal count as
    /// the same load.
    /// </summary>
    private bool AlreadyLoadingDataList(object dataListDescriptor) {
      return Loading && dataListDescriptor.Equals(DataListDescriptor);
    }

    /// <summary>
    /// Abort raises ThreadAbortException in the worker, which Load catches and returns from without
    /// reporting an end; a ThreadStateException is printed and otherwise ignored. DoEvents then
    /// processes pending messages, including reports the worker queued through Invoke, and clearing
    /// _Thread makes Loading false even if the aborted thread has not yet exited.
    /// </summary>
    private void StopLoadInternal() {
      if (!Loading) {
        return;
      }

      //This thread is busy waiting in all likelyhood
      try {
        _Thread.Abort();
      } catch (ThreadStateException ex) {
        Console.WriteLine(ex);
      }

      //Let the current thread spin a bit and finish with this abort
      Application.DoEvents();

      //No need for this anymore
      _Thread = null;
    }

    #region Loading Events

    public event EventHandler LoadStarted;
    protected virtual void OnLoadStarted(EventArgs e) {
      if (LoadStarted != null) {
        LoadStarted(this, e);
      }
    }

    public event ProgressChangedEventHandler LoadProgressChanged;
    protected virtual void OnLoadProgressChanged(ProgressChangedEventArgs e) {
      if (LoadProgressChanged != null) {
        LoadProgressChanged(this, e);
      }
    }

    public event RunWorkerCompletedEventHandler LoadEnded;
    protected virtual void OnLoadEnded(RunWorkerCompletedEventArgs e) {
      if (LoadEnded != null) {
        LoadEnded(this, e);
      }
    }

    private void ReportStarted(EventArgs e) {
      OnLoadStarted(EventArgs.Empty);
    }

    /// <summary>
    /// Unpacks the buffer and count packed by Load; only the first itemsLoaded entries are added,
    /// because the reused array's tail can still hold objects from an earlier batch.
    /// </summary>
    private void ReportProgress(ProgressChangedEventArgs e) {
      object[] userState = (object[])e.UserState;
      object[] buffer = (object[])userState[0];
      int itemsLoaded = (int)userState[1];

      DataList.AddRange(buffer, itemsLoaded);

      OnLoadProgressChanged(e);
    }

    /// <summary>
    /// An error is only written to the console and the list keeps whatever arrived. For a
    /// successful end the initial selection is applied only if nothing is selected yet: an object
    /// array selects each element, any other value selects one item.
    /// </summary>
    private void ReportEnded(RunWorkerCompletedEventArgs e) {
      if (e.Error != null) {
        //For now dump to the console
        Console.WriteLine(e.Error);
        Console.WriteLine(e.Error.StackTrace);
      } else if (!e.Cancelled) {
        IDataListDescriptor dataListDescriptor = e.Result as IDataListDescriptor;
        if (dataListDescriptor != null && dataListDescriptor.InitiallySelectedData != null) {

          //Selected items are currently case sensitive due to hash lookup
          if (SelectedItems.Count == 0) {

            object selectedItem = dataListDescriptor.InitiallySelectedData;
            if (selectedItem is object[]) {
              object[] selectedItems = (object[])selectedItem;
              SelectedDataList.AddRange(selectedItems);
              EnsureVisible(selectedItems);
            } else if (selectedItem != null) {
              SelectedDataList.Add(selectedItem);
              EnsureVisible(selectedItem);
            }
          }

          //Clear this out, so selected item shouldn't be refilled
          //after the refresh list call or be refilled on subsequent loads
          dataListDescriptor.InitiallySelectedData = null;
        }
      }

      // Cleared for every end, including the simulated one from StopLoad, so Loading turns false
      // before LoadEnded handlers run.
      _Thread = null;

      OnLoadEnded(e);
    }

    #endregion
  }
} 
