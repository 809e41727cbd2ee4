using System;

// SqlCommands
using System.Data.SqlServerCe;


namespace ObteLix.ServiceLayer
{
    #region ExposureDefs

    /// <summary>
    /// internal class dsAdministrator emulate the old ADO.NET DataSet.
    /// This is just a wrapper around the real tables.
    /// </summary>
    /// <remarks>
    /// This class is obsolete. Dont use it!
    /// </remarks>
    internal class dsAdministrator
    {
        [ObsoleteAttribute("Dont use dsAdministrator anymore")]
        public dsAdministrator()
        {
        }

        [ObsoleteAttribute("Dont use dsAdministrator anymore")]        
        public ExposureDefsDataTable ExposureDefs
        {
            get { return ObteLix.ServiceLayer.ExposureDefs.GetAll(); }

        }
        public MachinesDataTable Machines
        {
            get { return ObteLix.ServiceLayer.Machines.GetAll(); }

        }
        public PassFailCriteriaDataTable PassFailCriteria
        {
            get { return ObteLix.ServiceLayer.PassFailCriteria.GetAll(); }

        }
        public ScaleFactorsDataTable ScaleFactors
        {
            get { return ObteLix.ServiceLayer.ScaleFactors.GetAll(); }

        }
        /// <summary>
        /// Database does not support schedule right now.
        /// </summary>
        public ScheduleDataTable Schedule
        {
            // Schedule, Frames and ScheduledExpDefs always return null, so callers must check for
            // null.
            get { return null;}
        }
        public ExposuresDataTable Exposures
        {
            get { return ObteLix.ServiceLayer.Exposures.GetAll(); }

        }
        public FramesDataTable Frames
        {
            get { return null;}

        }
        public BaselinesDataTable Baselines
        {
            get { return ObteLix.ServiceLayer.Baselines.GetAll(); }

        }
        public ScheduledExpDefsDataTable ScheduledExpDefs
        {
            get { return null;}
        }


    }
    #endregion
}
