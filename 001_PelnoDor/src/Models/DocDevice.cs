/*
 * Serializable holder of two Device collections, kept apart as ROA devices and CEM devices.
 */
using System;
using System.Collections.ObjectModel;


namespace PelnoDor.Models
{
    [Serializable]
    public class DocDevice
    {
        public ObservableCollection<Device> ROADevicesList { get; set; }

        public ObservableCollection<Device> CEMDevicesList { get; set; }

    }
}
