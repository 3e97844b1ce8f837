// Stand-in for Xamarin.Essentials' DeviceInfo, DevicePlatform and DeviceIdiom (package
// Xamarin.Essentials, whose served build only throws off a device), written from LanteTor's use. The
// app runs here as its Android head on a phone-sized screen, so Platform is Android and Idiom
// Phone; the rest is read from this machine.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        /// <summary>
        /// Android: the head this machine runs.
        /// </summary>
        public static DevicePlatform Platform
        {
            get { return DevicePlatform.Android; }
        }

        /// <summary>
        /// Phone: the screen the host gives is a phone's.
        /// </summary>
        public static DeviceIdiom Idiom
        {
            get { return DeviceIdiom.Phone; }
        }

        /// <summary>
        /// The machine's maker as its firmware reports it (empty when it reports none).
        /// </summary>
        public static string Manufacturer
        {
            get { return ReadFirmwareValue("sys_vendor"); }
        }

        /// <summary>
        /// The machine's model as its firmware reports it (empty when it reports none).
        /// </summary>
        public static string Model
        {
            get { return ReadFirmwareValue("product_name"); }
        }

        /// <summary>
        /// The machine's name.
        /// </summary>
        public static string Name
        {
            get { return Environment.MachineName; }
        }

        /// <summary>
        /// The version of the machine's operating system.
        /// </summary>
        public static string VersionString
        {
            get { return Environment.OSVersion.Version.ToString(); }
        }

        /// <summary>
        /// A value from the firmware's (DMI) identity files.
        /// </summary>
        private static string ReadFirmwareValue(string strName)
        {
            string strPath = Path.Combine("/sys/class/dmi/id", strName);
            return File.Exists(strPath) ? File.ReadAllText(strPath).Trim() : string.Empty;
        }
    }

    public enum DevicePlatform
    {
        Android,
        iOS,
    }

    public enum DeviceIdiom
    {
        Phone,
        Tablet,
        Desktop,
        Watch,
    }
}
