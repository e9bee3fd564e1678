/*
 * Runs ArgsHandler calls on the thread that owns a control. PostCall queues the handler with its
 * arguments, then Control.Invoke blocks the caller until OnInvoke, on that thread, dequeues one
 * request and runs it.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace App.Controls
{
    // This class runs queued calls on the thread
    // that owns the given control.
    //
    public class UiDispatcher
    {
        private class InvokeRequest
        {
            public ArgsHandler Invoker;
            public object[] Arguments;

            public InvokeRequest(ArgsHandler invoker, object[] arguments)
            {
                Invoker = invoker;
                Arguments = arguments;
            }
        }

        // Constructor.
        public UiDispatcher(Control control)
        {
            _control = control;
        }// Constructor.

        private Control _control;
        /// <summary>
        /// Synchronized because PostCall may run on several threads; each OnInvoke dequeues one
        /// request, matching one enqueue.
        /// </summary>
        private Queue _requests = Queue.Synchronized(new Queue());


        public void PostCall(ArgsHandler invoker, params object[] arguments)
        {
            _requests.Enqueue(new InvokeRequest(invoker, arguments));
            _control.Invoke(new EventHandler(OnInvoke));
        }
        
        private void OnInvoke(object sender, EventArgs e)
        {

            InvokeRequest request = (InvokeRequest)_requests.Dequeue();
            request.Invoker(request.Arguments);
        }
    }
}
