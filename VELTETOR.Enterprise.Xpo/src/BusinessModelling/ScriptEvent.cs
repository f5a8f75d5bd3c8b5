using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Udalost vyvolaná v danné ObjectSpace do které je daný skript zaregistrován
    /// </summary>
    public enum ScriptEvent
    {
        /// <summary>
        /// Před začátkem <see cref="DevExpress.Xpo.Session"/> nebo <see cref="DevExpress.Xpo.UnitOfWork"/>
        /// </summary>
        /// <remarks>
        /// Tento event se volá před <see cref="DevExpress.Xpo.UnitOfWork.BeforeCommitTransaction"/> nebo <see cref="DevExpress.Xpo.Session.BeforeCommitTransaction"/>
        /// </remarks>
        SessionBeforeCommitTransaction,
        /// <summary>
        /// Po skončení <see cref="DevExpress.Xpo.Session"/> nebo <see cref="DevExpress.Xpo.UnitOfWork"/>
        /// </summary>
        /// <remarks>
        /// Tento event se volá po <see cref="DevExpress.Xpo.UnitOfWork.AfterCommitTransaction"/> nebo <see cref="DevExpress.Xpo.Session.AfterCommitTransaction"/>
        /// </remarks>
        SessionAfterCommitTransaction,
        /// <summary>
        /// Reakce na event <see cref="DevExpress.Xpo.XPObject.AfterConstruction"/>
        /// </summary>
        ObjectAfterConstruction = 100,
        /// <summary>
        /// Reakce na event <see cref="DevExpress.ExpressApp.DC.XPClassInfo.ObjectChanged"/>
        /// </summary>
        ObjectOnChanged,
        /// <summary>
        /// Reakce na event <see cref="DevExpress.Xpo.XPObject.Saving"/> pro jeden objekt
        /// </summary>
        ObjectOnSaving,
        /// <summary>
        /// Reakce na event <see cref="DevExpress.Xpo.XPObject.Saved"/> pro jeden objekt
        /// </summary>
        ObjectOnSaved,
        /// <summary>
        /// Reakce na event <see cref="DevExpress.ExpressApp.DC.XPClassInfo.ObjectDeleting"/>
        /// </summary>
        ObjectOnDeleting,
        /// <summary>
        /// Provede rozšířenou validaci a případně vyhlásí validační pravidlo
        /// </summary>
        ObjectOnCodeExtendedValidation,
        /// <summary>
        /// Script event pro výpočty v Quartz jobech
        /// </summary>
        QuartzJob = 200,
        /// <summary>
        /// Skript stránky (pohledu) aplikace; načítání s ScriptFilter.ExcludePageEvents je vynechá
        /// </summary>
        PageEvent = 300,

        /// <summary>
        /// Other names of the events that have no target object: the session events and the job.
        /// </summary>
        OnQueueUnitOfWork = SessionBeforeCommitTransaction,
        OnAfterInitialize = SessionAfterCommitTransaction,
        OnProcess = QuartzJob,
        Job = QuartzJob,
    }
}
