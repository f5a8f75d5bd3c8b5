/*
 * Configuration for XAF application setup: a connection string, a delegate producing the data
 * layer factory, a context help manager and feature flags. The constructor is internal, so only
 * this assembly creates instances. Flags marked true start true through their initializers; the
 * two marked false keep the bool default.
 */
using System;
using System.ComponentModel;
using VELTETOR.Enterprise.Xaf.Code.ContextHelp;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationBuilder
{
    public class XafSetupOptions
    {
        public string ConnectionString { get; set; }

        public Func<IElrivioDataLayerFactory> CreateDataLayerFactory { get; set; }

        [DefaultValue(false)]
        public bool AllowConcurrentExecution { get; set; }

        [DefaultValue(false)]
        public bool UseObjectMethodActions { get; set; }

        public IContextHelpManager ContextHelpManager { get; set; }

        /// <summary>
        /// DefaultValue only describes the default to designers and serializers; the initializer is
        /// what actually sets true.
        /// </summary>
        [DefaultValue(true)]
        public bool LinkNewObjectToParentImmediately { get; set; } = true;

        [DefaultValue(true)]
        public bool UseDefaultDisableCustomCheckCompatibility { get; set; } = true;

        [DefaultValue(true)]
        public bool UseDefaultDatabaseVersionMismatch { get; set; } = true;

        [DefaultValue(true)]
        public bool UseSvgImages { get; set; } = true;

        [DefaultValue(true)]
        public bool EnableDirectXAcceleration { get; set; } = true;

        [DefaultValue(true)]
        public bool EnableMultiCoreJIT { get; set; } = true;

        internal XafSetupOptions()
        {
        }
    }
}
