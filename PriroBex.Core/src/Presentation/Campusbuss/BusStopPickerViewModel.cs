/*
 * Holds a list of campus bus stops and the selected one, stored as an index into that list, where
 * -1 means no selection. SelectedIndex and SelectedBusStop both write that one index. When the
 * index really changes, either setter goes through NotifySelectedBusStopChanged, which raises
 * PropertyChanged for both properties and then calls BusStopSelected with the newly selected stop.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using PriroBex.Core.Model;
using PriroBex.Core.Util;

namespace PriroBex.Core.Presentation.Campusbuss
{
    public class BusStopPickerViewModel : IBusStopProviderViewModel, INotifyPropertyChanged
    {
        private List<CampusbussStop> _BusStops;
        private int _SelectedIndex;

        /// <summary>
        /// A null list, a null id or an id not in the list leaves the index at -1. If several stops
        /// share the id, the first one is chosen.
        /// </summary>
        public BusStopPickerViewModel(List<CampusbussStop> busStops, int? selectedBusStopId)
        {
            _BusStops = busStops;
            _SelectedIndex = -1;
            // trying to set an item that doesn't exist crashes, so check it first
            if(busStops != null && selectedBusStopId != null && busStops.Exists(b => b.BusStopId == selectedBusStopId.Value))
            {
                _SelectedIndex = busStops.IndexOf(busStops.First(b => b.BusStopId == selectedBusStopId));
            }
        }

        public int SelectedIndex
        {
            get { return _SelectedIndex; }
            // The value is not range-checked: an out-of-range index is stored, and SelectedBusStop
            // then reads it as null.
            set
            {
                int old = _SelectedIndex;
                _SelectedIndex = value;
                if (old != _SelectedIndex)
                {
                    NotifySelectedBusStopChanged();
                }
            }
        }

        public CampusbussStop SelectedBusStop
        {
            get
            {
                if (_BusStops == null || 0 > _SelectedIndex || _SelectedIndex >= _BusStops.Count)
                {
                    return null;
                }

                return _BusStops.ElementAt(_SelectedIndex);
            }
            set
            {
                int old = _SelectedIndex;
                // Stops are matched by BusStopId, not by reference, so a different instance with a
                // known id selects the list's own element. Null or an unknown id sets the index to
                // -1.
                if (value != null && _BusStops != null && _BusStops.Exists(bs => bs.BusStopId == value.BusStopId))
                {
                    _SelectedIndex = _BusStops.IndexOf(_BusStops.First(bs => bs.BusStopId == value.BusStopId));
                }
                else
                {
                    _SelectedIndex = -1;
                }

                if (old != _SelectedIndex)
                {
                    NotifySelectedBusStopChanged();
                }
            }
        }

        /// <summary>
        /// PropertyChanged is raised before BusStopSelected is called, and the stop passed along is
        /// null when the selection was cleared.
        /// </summary>
        private void NotifySelectedBusStopChanged()
        {
            if(PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("SelectedBusStop"));
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("SelectedIndex"));
            }

            if(BusStopSelected != null)
            {
                BusStopSelected.Invoke(this, new EventData<CampusbussStop>(SelectedBusStop));
            }
            
        }



        public EventHandler<EventData<CampusbussStop>> BusStopSelected;
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
