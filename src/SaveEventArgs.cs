/*
 * Event data for a save: it holds the configuration and signal control to be saved, a string
 * property that stays null until the XML text is assigned, and a success flag.
 */
using System;

namespace DRAVOLIA.Vision.Vissig
{
    public class SaveEventArgs : EventArgs
    {
        private Configuration configuration_;
        private SignalControl signalControl_;
        private string xmlString_;
        /// <summary>
        /// Starts true, so a save counts as successful unless the flag is cleared.
        /// </summary>
        private bool wasSuccessful_ = true;

        public SaveEventArgs(Configuration configuration, SignalControl signalControl)
        {
            configuration_ = configuration;
            signalControl_ = signalControl;
        }

        public Configuration Configuration
        {
            get { return configuration_; }
            set { configuration_ = value; }
        }

        public SignalControl SignalControl
        {
            get { return signalControl_; }
            set { signalControl_ = value; }
        }

        public string XmlString
        {
            get { return xmlString_; }
            set { xmlString_ = value; }
        }

        public bool WasSuccessful
        {
            get { return wasSuccessful_; }
            set { wasSuccessful_ = value; }
        }
    }
}
