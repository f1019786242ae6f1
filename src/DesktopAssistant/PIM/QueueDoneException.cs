/*
 * RichQueue.Enqueue throws this once the queue has been closed.
 */
using System;

namespace SyriFen.DesktopAssistant.PIM {
	public class QueueDoneException : Exception {

		public QueueDoneException() {}
	}
}
