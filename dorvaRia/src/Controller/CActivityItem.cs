using System;
using System.Linq;
using dorvaRia.Protocol;

namespace dorvaRia.Controller {
	public class CActivityItem {
        /// <summary>
        /// When true, will send Device CMD_POLL block to device
        /// </summary>
		public bool CanPoll;
        /// <summary>
        /// Send Command to device function.
        /// </summary>
		public readonly Func<CDevice,CActivityResult> SendCmd;
        /// <summary>
        /// Process result lift block arrived from device.
        /// </summary>
		public readonly Func<CommunicationBlock,CDevice,CActivityResult> DoResult;

        /// <summary>
        /// The one-argument form defaults DoResult to the block's own IsTReady() result and ignores
        /// the device.
        /// </summary>
        public CActivityItem(Func<CDevice,CActivityResult> sendCmd) : this(sendCmd,(blk,d)=> blk.IsTReady()) { }

        public CActivityItem(Func<CDevice,CActivityResult> sendCmd, Func<CommunicationBlock,CDevice,CActivityResult> doResult) {
			SendCmd = sendCmd;
			DoResult = doResult;
		}

    }
}
