/*
 * Hooks an XPObjectSource's session events so that each resolved session comes from the given
 * session provider, or otherwise a new one from the factory. Before the session is handed out,
 * that session's criteria patcher rewrites the source's filters, property expressions and
 * expression parameters. A ConditionalWeakTable keeps, per source, an action that detaches the
 * latest call's handlers, so a repeat call replaces handlers instead of stacking them, and the
 * entry goes away with the source.
 */
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using System.Runtime.CompilerServices;

namespace VELTETOR.Enterprise.Xpo.Data;

public static class XpoObjectDataSourceHelper
{
	private static readonly ConditionalWeakTable<XPObjectSource, Action> detachers = new();
	public static void CustomizeDataSource(XPObjectSource dataSource, IElrivioSessionProvider? sessionProvider, ISessionFactory factory)
	{
		if (dataSource == null)
		{
			return;
		}

		void OnResolveSession(object? sender, ResolveSessionEventArgs e)
		{
			IElrivioSession session;

			if (sessionProvider != null)
			{
				// A provider's session is shared and not disposed on dismiss, while a factory
				// session belongs to this source and OnDismissSession disposes it.
				session = sessionProvider.ElrivioSession;
			}
			else
			{
				session = factory.CreateSession();
			}

			var patcher = session.CreateCriteriaPatcher();

			if (dataSource.Filter != null)
			{
				dataSource.Filter = patcher.Patch(dataSource.Filter);
			}

			if (dataSource.GroupFilter != null)
			{
				dataSource.GroupFilter = patcher.Patch(dataSource.GroupFilter);
			}

			foreach (XPObjectSourceProperty prop in dataSource.Properties)
			{
				if (prop.Property != null)
				{
					prop.Property = patcher.Patch(prop.Property);
				}
			}

			foreach (DevExpress.DataAccess.DataSourceParameterBase prm in dataSource.Parameters)
			{
				if (prm.Value is DevExpress.DataAccess.Expression expr && !string.IsNullOrWhiteSpace(expr.ExpressionString))
				{
					try
					{
						var criteria = session.ParseCriteria(expr.ExpressionString);
						var patchedCriteria = patcher.Patch(criteria);
						// The patched text is written back into the parameter, and a string that
						// fails to parse or patch is left as it was.
						expr.ExpressionString = patchedCriteria.ToString();
					}
					catch
					{ }
				}
			}

			e.Session = session.Session;
		}

		void OnDismissSession(object? sender, ResolveSessionEventArgs e)
		{
			if (sessionProvider == null)
			{
				e.Session.Session.Dispose();
			}
		}

		// Removing first keeps each handler from being attached twice when CustomizeDataSource
		// runs again on the same source. The local functions are separate per call, so the handlers
		// of the earlier call are detached through the action stored for this source.
		if (detachers.TryGetValue(dataSource, out var detach))
		{
			detach();
		}
		dataSource.ResolveSession -= OnResolveSession;
		dataSource.DismissSession -= OnDismissSession;
		dataSource.Disposed -= Dispose;

		void Dispose(object? sender, EventArgs e)
		{
			(sender as XPObjectSource)!.ResolveSession -= OnResolveSession;
			(sender as XPObjectSource)!.DismissSession -= OnDismissSession;
			(sender as XPObjectSource)!.Disposed -= Dispose;
		}

		dataSource.ResolveSession += OnResolveSession;
		dataSource.DismissSession += OnDismissSession;
		dataSource.Disposed += Dispose;
		// Remove comes before Add because ConditionalWeakTable.Add throws when the key is already
		// present.
		detachers.Remove(dataSource);
		detachers.Add(dataSource, () =>
		{
			dataSource.ResolveSession -= OnResolveSession;
			dataSource.DismissSession -= OnDismissSession;
			dataSource.Disposed -= Dispose;
		});
	}
}
