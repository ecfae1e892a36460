/*
 * OnKeyDown matches the KeyEventHandler signature, so it can be attached directly to a control's
 * KeyDown event.
 */
using System.Windows.Forms;

namespace Workflow
{
    public interface IKeyHandler
    {
        // Methods
        void OnKeyDown(object sender, KeyEventArgs e);
        void Refresh();
    }
}
