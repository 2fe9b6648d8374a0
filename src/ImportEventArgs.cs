/*
 * Event data for an import: it carries the configuration, signal control and file name given at
 * construction, plus two settable flags that start false and report a failed import or a file of
 * the wrong version. Every field can also be replaced through its property, so a handler may swap
 * the configuration or the control as well as read them.
 */
using System;

namespace DRAVOLIA.Vision.Vissig
{
    public class ImportEventArgs : EventArgs
    {
        private Configuration configuration_;
        private SignalControl signalControl_;
        private string fileName_;
        private bool importFailed_;
        private bool wrongFileVersion_;

        public ImportEventArgs(Configuration configuration, SignalControl signalControl, string fileName)
        {
            configuration_ = configuration;
            signalControl_ = signalControl;
            fileName_ = fileName;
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

        public string FileName
        {
            get { return fileName_; }
            set { fileName_ = value; }
        }

        public bool ImportFailed
        {
            get { return importFailed_; }
            set { importFailed_ = value; }
        }

        public bool WrongFileVersion
        {
            get { return wrongFileVersion_; }
            set { wrongFileVersion_ = value; }
        }
    }
}
