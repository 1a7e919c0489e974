/*
 * Connects a scale-configuration view to a Config loaded from storage. The constructor loads the
 * config, subscribes handlers to the view's events, and waits for the view's Ready event before
 * filling it. Selecting a row copies that scale into the view's Current* properties. Saving writes
 * those properties back to the scale with the same logical number, or appends a new scale, and
 * then persists. Deleting removes the scale by logical number and persists. Model indexes in the
 * view correspond to the dictionary's key order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using DKDibalConfig;

namespace LorleLix
{
    public class MainPresenter
    {
        private readonly IDKDibalCfgView _view;
        private readonly Dictionary<ScaleModel, string> _modelsDictionary ;
        private Config config;

        public MainPresenter(IDKDibalCfgView view)
        {
            if (view == null) throw new NullReferenceException();
            _modelsDictionary = new Dictionary<ScaleModel, string>();
            FillModelsDic();
            _view = view;
            Exception ex;
            // A null result is treated as fatal; a non-null result with ex set is only reported.
            // Every Save call passes this same key string.
            config = Config.Load("23feb97d-5fc0-46c9-b074-20be9e71b297", out ex);
            if (config == null)
            {
                // Errors are shown on Ready, so the view exists to display them; in this branch no
                // command handlers are attached.
                _view.Ready += (o, e) => _view.HandleFatalError("Fatal Error", ex.Message);
            }
            else
            {
                if (ex != null) _view.Ready += (o, e) => _view.HandleError(ex.Source, ex.Message);
                // Example: logical numbers 1, 4 and 2 give 5; an empty list gives 0.
                _view.GenNewNumber = () => config.Scales.Count == 0 ? 0 : config.Scales.Max(scale => scale.LogicalNumber) + 1;
                _view.DeleteCommand += _view_DeleteCommand;
                _view.SaveCommand += _view_SaveCommand;
                _view.SelectedChanged += _view_SelectedChanged;
                _view.Ready += (o, e) => Init();
            }
        }
        private void Init()
        {
            _view.Models = _modelsDictionary.Values.ToList();
            _view.ScalesTable = GetScalesList();
        }
        private DataTable GetScalesList()
        {
            var dt = new DataTable();
            dt.Columns.Add("number");
            dt.Columns.Add("name");
            foreach (var scale in config.Scales)
            {
                dt.Rows.Add(scale.LogicalNumber, scale.Name);
            }
            return dt;
        }
        private void FillModelsDic()
        {
            _modelsDictionary.Clear();
            _modelsDictionary.Add(ScaleModel.Dibal500, "Dibal 500" );
        }
        private void _view_SelectedChanged(object o, int index)
        {
            // The index goes straight into config.Scales, so table rows must keep config.Scales
            // order, which GetScalesList preserves.
            var scale = config.Scales[index];
            _view.CurrentLogicalNumber = scale.LogicalNumber;
            // An endpoint is built only when address bytes exist and the port is 1 to 65535; a
            // stored port of 0 therefore reads back as no endpoint.
            if (scale.IpBytes != null && scale.Port >= 1 && scale.Port <= IPEndPoint.MaxPort) _view.CurrentEndPoint = new IPEndPoint(new IPAddress(scale.IpBytes), scale.Port);
            else _view.CurrentEndPoint = null;
            // Yields -1 when the scale's model is not a dictionary key.
            _view.CurrentModelIndex = _modelsDictionary.Keys.ToList().IndexOf(scale.Model);
            _view.CurrentName = scale.Name;
            _view.CurrentScalesGroup = scale.ScalesGroup;
        }
        private void _view_SaveCommand(object sender, EventArgs e)
        {
            // SingleOrDefault throws if two scales share this logical number.
            var currentScale = config.Scales.SingleOrDefault(sc => sc.LogicalNumber == _view.CurrentLogicalNumber);
            if (currentScale != null)
            {
                // A null endpoint stores port 0 and null IpBytes, which the selection handler
                // shows as no endpoint.
                currentScale.Port = (ushort) (_view.CurrentEndPoint?.Port ?? 0);
                currentScale.Name = _view.CurrentName;
                currentScale.ScalesGroup = _view.CurrentScalesGroup;
                currentScale.IpBytes = _view.CurrentEndPoint?.Address.GetAddressBytes();
                // Relies on key order matching the Values order given to the view in Init; an
                // index of -1 makes ElementAt throw.
                currentScale.Model = _modelsDictionary.Keys.ElementAt(_view.CurrentModelIndex);
            }
            else
            {
                config.Scales.Add(new Scale()
                {
                    IpBytes = _view.CurrentEndPoint?.Address.GetAddressBytes(),
                    Port = (ushort) (_view.CurrentEndPoint?.Port ?? 0),
                    LogicalNumber = _view.CurrentLogicalNumber,
                    Model = _modelsDictionary.Keys.ElementAt(_view.CurrentModelIndex),
                    Name = _view.CurrentName,
                    ScalesGroup = _view.CurrentScalesGroup
                });
            }
            // The table is refreshed before the save, so it shows the change even if persisting
            // fails.
            _view.ScalesTable = GetScalesList();
            Exception error;
            config.Save("23feb97d-5fc0-46c9-b074-20be9e71b297", out error);
            if (error != null)
                _view.HandleError("Сохранение конфигурации не удалось", error.Message);
        }
        private void _view_DeleteCommand(object sender, EventArgs e)
        {
            config.Scales.RemoveAll(sc => sc.LogicalNumber == _view.CurrentLogicalNumber);
            Exception error;
            // A false return is fatal; a true return with error set is only reported.
            if (!config.Save("23feb97d-5fc0-46c9-b074-20be9e71b297", out error))
            {
                _view.HandleFatalError("Fatal Error", error.Message);
                return;
            }

            if (error != null)
                _view.HandleError("Сохранение конфигурации не удалось", error.Message);
            _view.ScalesTable = GetScalesList();
        }
    }
}
