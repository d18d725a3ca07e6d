using System;
using Crestron.SimplSharp;
using dorvaRia.Controller;

namespace dorvaRia {

	/// <summary>
	/// Declaration of a Class CEngineThread
	/// extends CThreadLoop
	/// </summary>
	/// <remarks>Locate thread for engine</remarks>
	public class CEngineThread : CThreadLoop {
		/// <summary>
		/// Every queued action is invoked with this one Engine instance.
		/// </summary>
		private readonly Engine eng;
		/// <summary>
		/// Holds up to 50 pending actions.
		/// </summary>
		private readonly CrestronQueue< Action< Engine > > ActionQueue = new CrestronQueue< Action< Engine > >( 50 );

		/// <summary>
		/// Constructor for Class CEngineThread
		/// </summary>
		/// <param name="eng">(class) Engine</param>
		public CEngineThread( Engine eng ) : base( "Engine" ) {
			this.eng = eng;
		}

		/// <summary>
		/// Queues the action and calls TryStart; the action runs later on the loop thread, not on
		/// the caller's thread.
		/// </summary>
		public void Invoke( Action< Engine > act ) {
			ActionQueue.Enqueue( act );
			TryStart();
		}

		/// <summary>
		/// Implements loop abstract method
		/// </summary>
		protected override void loop() {
			// Each pass takes one action, so engine work runs one action at a time, in enqueue
			// order.
			Action< Engine > a = ActionQueue.Dequeue();
			a.Invoke( eng );
		}
	}
}
