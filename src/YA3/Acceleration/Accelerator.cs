using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;

namespace SyriFen.YA3.Acceleration
{
    /// <summary>
    /// Runs a form's [Accelerate] methods from the keyboard. Each key stands for one or more
    /// command names; a command's name is the Name of its [Accelerate] mark, or the method's own
    /// name when the mark has none. The first public method of the form that carries one of the
    /// key's names is called.
    /// </summary>
    public class Accelerator
    {
        /// <summary>
        /// Keys to command names. The call window keys repeat the mnemonic letters of its call
        /// control buttons (H&amp;old, &amp;Hang up, &amp;Transfer, ...); "Release me" and
        /// "Retrieve held" share R as they never show at once, and Trade, whose letter R is taken
        /// by "Release me" in the same state, has Ctrl+T.
        /// </summary>
        private static readonly Hashtable commands = new Hashtable();

        static Accelerator()
        {
            // Main window and shutters
            Add( Keys.F10, "SetMainMenuFocused" );
            Add( Keys.Alt | Keys.Space, "ShowSystemMenu" );

            // Chat window
            Add( Keys.Alt | Keys.S, "ChatSend" );
            Add( Keys.Alt | Keys.Q, "ChatQuit" );
            Add( Keys.F6, "ChatFocus" );

            // Incoming call popup
            Add( Keys.Alt | Keys.A, "PhonePopupAnswer" );
            Add( Keys.Alt | Keys.V, "PhonePopupVoiceMail" );
            Add( Keys.Alt | Keys.F, "PhonePopupForward" );

            // Transfer / conference number entry
            Add( Keys.Escape, "Cancel" );
            Add( Keys.Alt | Keys.C, "Consult" );
            Add( Keys.Alt | Keys.T, "TransferNow" );
            Add( Keys.Alt | Keys.N, "ConferenceNow" );

            // Call window
            Add( Keys.Alt | Keys.O, "CommWindowHold" );
            Add( Keys.Alt | Keys.H, "CommWindowHangUp" );
            Add( Keys.Alt | Keys.T, "CommWindowTransfer" );
            Add( Keys.Alt | Keys.C, "CommWindowConference" );
            Add( Keys.Alt | Keys.B, "CommWindowBackToHeld" );
            Add( Keys.Alt | Keys.R, "CommWindowReleaseMe" );
            Add( Keys.Alt | Keys.R, "CommWindowRetrieveHeld" );
            Add( Keys.Alt | Keys.J, "CommWindowJoin" );
            Add( Keys.Alt | Keys.S, "CommWindowSplit" );
            Add( Keys.Control | Keys.T, "CommWindowTrade" );
            Add( Keys.Alt | Keys.W, "CommWindowStartConference" );
        }

        private static void Add( Keys keyData, string command )
        {
            ArrayList names = commands[keyData] as ArrayList;
            if ( names == null )
            {
                names = new ArrayList();
                commands[keyData] = names;
            }
            names.Add( command );
        }

        /// <summary>
        /// Calls the [Accelerate] method of the form that the key stands for.
        /// </summary>
        /// <returns>True if a method was called.</returns>
        public static bool ProcessCommandKey( object form, ref Message msg, Keys keyData )
        {
            ArrayList names = commands[keyData] as ArrayList;
            if ( form == null || names == null )
            {
                return false;
            }

            foreach ( MethodInfo method in form.GetType().GetMethods( BindingFlags.Public | BindingFlags.Instance ) )
            {
                foreach ( AccelerateAttribute mark in method.GetCustomAttributes( typeof( AccelerateAttribute ), true ) )
                {
                    string name = mark.Name != null ? mark.Name : method.Name;
                    if ( !names.Contains( name ) )
                    {
                        continue;
                    }

                    // Button handlers take (sender, EventArgs); the others take nothing.
                    object[] args = method.GetParameters().Length == 2 ? new object[] { form, EventArgs.Empty } : null;
                    method.Invoke( form, args );
                    return true;
                }
            }
            return false;
        }
    }
}
