using System.Windows.Forms;

namespace SyriFen.YA3.Acceleration
{
    /// <summary>
    /// A form whose [Accelerate] methods can be reached by keyboard shortcuts; it routes a command
    /// key to its ProcessCmdKey for an outside caller.
    /// </summary>
    public interface IAccelerate
    {
        /// <summary>
        /// Returns true if the key has been processed.
        /// </summary>
        bool RouteCommandKey(ref Message msg, Keys keyData);
    }
}
