/*
 * Defines the view that a presenter drives. The view raises Ready, save, delete and row-selection
 * events. The presenter pushes in the model names, the scales table and a number generator, and it
 * reads or writes the current scale's fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;

namespace DKDibalConfig
{
    public interface IDKDibalCfgView
    {
        event EventHandler Ready;
        event EventHandler SaveCommand;
        event EventHandler DeleteCommand;
        event EventHandler<int> SelectedChanged;
        void HandleFatalError(string caption, string message);
        void HandleError(string caption, string message);
        IEnumerable<string> Models { set; }
        DataTable ScalesTable { set; }
        Func<int> GenNewNumber { set; }
        int CurrentLogicalNumber { get; set; }
        IPEndPoint CurrentEndPoint { get; set; }
        int CurrentModelIndex { get; set; }
        string CurrentName { get; set; }
        int CurrentScalesGroup { get; set; }
    }
}
