/*
 * ContainerControl with no members of its own, set to use DocumentDesigner as its root designer.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SyriFen.Controls {
[Designer (typeof(DocumentDesigner), typeof (IRootDesigner))]
public class UserContainerControl : ContainerControl {}
}
