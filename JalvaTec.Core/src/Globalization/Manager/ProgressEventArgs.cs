/*
 * Event data that carries one status text, which stays null until a caller sets StatusDescription
 * after the empty constructor runs.
 */
using System;

namespace JalvaTec.Core.Globalization.Manager
{
public class ProgressEventArgs : EventArgs {
    private string _statusDescription;
    public string StatusDescription {
        get {
            return _statusDescription;
        }
        set {
            _statusDescription = value;
        }
    }
    public ProgressEventArgs() {
    }
}
}
