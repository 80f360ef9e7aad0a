namespace Quabera
{
    /// <summary>
    /// Represents the device information: the model name and the firmware version.
    /// </summary>
    public class DeviceInfo
    {
        private string _name;
        private string _version;

        /// <summary>
        /// The reply holds the function number, the model name, one blank and the firmware
        /// version, e.g. "1001SIL1500 V2.10".
        /// </summary>
        internal DeviceInfo(string info)
        {
            string[] _parts = info.Substring(4).Split(new char[] { ' ' }, 2);
            _name = _parts[0];
            _version = _parts.Length > 1 ? _parts[1] : "";
        }
        /// <summary>
        /// Gets the model name.
        /// </summary>
        public string Name { get { return _name; } }
        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        public string Version { get { return _version; } }
        /// <summary>
        /// Returns the model name and the firmware version.
        /// </summary>
        public override string ToString()
        {
            return _name + " " + _version;
        }
    }
}
