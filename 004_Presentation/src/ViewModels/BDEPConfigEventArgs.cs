/*
 * Event data carrying one BDEP configuration object, set in the constructor and read-only
 * afterwards.
 */
using System;
using Controller.DTOs;

namespace Presentation.ViewModels {
    public class BDEPConfigEventArgs : EventArgs {
        public BDEPConfigDTO BDEPConfig { get; }

        public BDEPConfigEventArgs(BDEPConfigDTO config) {
            BDEPConfig = config;
        }
    }
}
