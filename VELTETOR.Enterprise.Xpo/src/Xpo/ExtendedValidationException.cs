/*
 * Extends the validation message so that each invalid ElrivioBaseObject target is listed with its
 * type, key, IdOriginal and name. The app setting IsExtendedValidationEnabled can turn the extra
 * detail off. Names are collected in the constructor. The message is built once and cached, at the
 * latest just before a target's session disconnects.
 */
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo.Localization;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Exceptions;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VELTETOR.Enterprise.Xpo;

public class ExtendedValidationException : ValidationException, IValidationException
{
	/// <summary>
	/// Through the interface, the localized header is preferred over the full message; the full
	/// message serves as the user-friendly text.
	/// </summary>
	string IValidationException.Message => this.MessageHeader ?? this.Message;
	string IValidationException.UserFriendlyMessage => this.Message;

	/// <summary>
	/// Only items in the Invalid state are exposed, each wrapped in a ValidationResultItem.
	/// </summary>
	IEnumerable<IValidationResultItem> IValidationException.ValidationResultItems => base.Result.Results
		.Where(i => i.State == ValidationState.Invalid)
		.Select(i => new ValidationResultItem(i));

	/// <summary>
	/// Filled by the first read of Message and returned unchanged afterwards.
	/// </summary>
	private string cachedMessage;

	protected bool IsExtendedValidationEnabled { get; set; } = true;

	public ExtendedValidationException(RuleSetValidationResult result) : base(result)
	{
		// Missing setting means true, so extended details are on by default.
		IsExtendedValidationEnabled = AppConfigManager.GetAppSettings(true).Get("IsExtendedValidationEnabled", true);
		this.InitObjectNames();
		this.MessageHeader = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_BusinessModelling_Validation_ValidationResultDialog_StaticText;

		foreach (RuleSetValidationResultItem item in base.Result.Results)
		{
			if (item.Target != null)
			{
				ISessionProvider session = item.Target as ISessionProvider;
				if (session != null && !session.IsSessionDisposed())
				{
					// Subscribing lets the message be built while the target objects are still
					// attached to their sessions.
					session.Session.BeforeDisconnect += session_BeforeDisconnect;
				}
			}
		}
	}

	/// <summary>
	/// Reading Message fills cachedMessage; the handler then unsubscribes, so it runs once per
	/// session.
	/// </summary>
	private void session_BeforeDisconnect(object sender, SessionManipulationEventArgs e)
	{
		//force a build-up of the message before OnDisconnected is fired
		var tmp = this.Message;
		((Session)sender).BeforeDisconnect -= session_BeforeDisconnect;
	}

	private void InitObjectNames()
	{
		objectNames = new Dictionary<object, string>();
		foreach (RuleSetValidationResultItem item in base.Result.Results)
		{
			if (item.Target == null) continue;
			// Kept when the target yields no name.
			string name = "NAME NOT DETECTED";

			try
			{
				if (item.Target is INamedObject namedObj)
				{
					name = namedObj.Name;
				}
				else
				{
					//use regular ToString
					name = item.Target.ToString();
				}
			}
			catch (Exception e)
			{
				// A name getter or ToString that throws is recorded with the exception message
				// instead of aborting the constructor.
				name = $"NAME NOT DETECTED! Reason: {e.Message}";
			}

			// Assigning by indexer lets duplicate targets overwrite each other instead of
			// throwing; null targets are skipped above.
			objectNames[item.Target] = name;
		}
	}

	private Dictionary<object, string> objectNames;
	/// <summary>
	/// Normally already filled by the constructor; the null check only guards against an
	/// uninitialized dictionary.
	/// </summary>
	public Dictionary<object, string> ObjectNames
	{
		get
		{
			if (objectNames == null)
			{
				InitObjectNames();
			}
			return objectNames;
		}
	}

	public override string Message
	{
		get
		{
			if (cachedMessage != null) return cachedMessage;

			// The extended details are appended after the base message; with extended validation
			// disabled, the base message alone is cached.
			var sb = new StringBuilder(base.Message);
			if (IsExtendedValidationEnabled)
			{
				foreach (RuleSetValidationResultItem item in base.Result.Results)
				{
					if (item.State == ValidationState.Invalid)
					{
						if (item.Target != null)
						{
							// Each invalid target starts on a new line, e.g. "\r\nTarget Type:
							// Ns.Order\r\n" on Windows, followed by its Id, IdOriginal and Name
							// lines.
							sb.AppendFormat("{0}Target Type: {1}{0}", Environment.NewLine,
								item.Target.GetType().FullName);

							// Id, IdOriginal and Name are added only for ElrivioBaseObject
							// targets; other targets get only their type name.
							if (item.Target is ElrivioBaseObject persistentTarget)
							{
								if(persistentTarget.ClassInfo.KeyProperty != null)
								{
									var id = persistentTarget.ClassInfo.KeyProperty.GetValue(persistentTarget);
									if (id != null)
									{
										sb.AppendFormat("Id: {0}{1}", id.ToString(), Environment.NewLine);
									}
								}
								
								if (persistentTarget is IIdOriginalSupported idOriginalSupported 
								    && !string.IsNullOrWhiteSpace(idOriginalSupported.IdOriginal))
								{
									sb.AppendFormat("IdOriginal: {0}{1}", idOriginalSupported.IdOriginal, Environment.NewLine);
								}

								// The name comes from ObjectNames, so it reflects the target as it
								// was when the exception was constructed.
								if (this.ObjectNames.TryGetValue(item.Target, out var name))
								{
									sb.AppendFormat("Name: {0}{1}", name, Environment.NewLine);
								}
							}
						}
					}
				}
			}
			cachedMessage =  sb.ToString();
			return cachedMessage;
		}
	}
}
