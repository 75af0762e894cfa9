// Stand-in for the integration host's object model (AIS2.Adapter.*), which is not to be had here:
// a plain in-memory version of what the plug-in calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

using AIS2.Adapter.Integration.Runtime;
using AIS2.Adapter.Integration.Runtime.Context;
using AIS2.Adapter.Integration.UI;

namespace AIS2.Adapter.Data
{
	/// <summary>
	/// The XML document that reportlets return.
	/// </summary>
	public class AisDocument : XmlDocument
	{
	}
}

namespace AIS2.Adapter.Integration
{
	using AIS2.Adapter.Data;

	/// <summary>
	/// An item that the host looks up by Name.
	/// </summary>
	public interface INamed
	{
		string Name { get; }
		string DisplayName { get; }
	}

	/// <summary>
	/// A list whose lookup by name returns null for a name it doesn't hold.
	/// </summary>
	public class NamedList<T> : List<T> where T : INamed
	{
		public T this[string name]
		{
			get
			{
				return Find(item => item.Name == name);
			}
		}
	}

	public abstract class NamedBase : INamed
	{
		protected NamedBase(string name, string displayName)
		{
			Name		= name;
			DisplayName	= displayName;
		}

		public string Name { get; protected set; }
		public string DisplayName { get; protected set; }
	}

	/// <summary>
	/// The applications joined by one collaboration.
	/// </summary>
	public class CollaborationBase
	{
		public CollaborationBase()
		{
			Applications = new NamedList<AdapterBase>();
		}

		public NamedList<AdapterBase> Applications { get; private set; }

		/// <summary>
		/// Finds the provider among the entities of the named application, or null.
		/// </summary>
		public IIdentityProvider GetIdentityProvider(IdentityProviderName name)
		{
			AdapterBase application = Applications[name.ApplicationName];
			if (null != application)
			{
				foreach (EntityBase entity in application.Entities)
				{
					if (entity.IdentityProvider.IdentityName == name.IdentityName)
					{
						return entity.IdentityProvider;
					}
				}
			}
			return null;
		}
	}

	public abstract class AdapterBase : NamedBase
	{
		protected AdapterBase(string name, string displayName) : base(name, displayName)
		{
			Entities = new NamedList<EntityBase>();
		}

		public NamedList<EntityBase> Entities { get; private set; }
	}

	public abstract class EntityBase : NamedBase
	{
		/// <summary>
		/// The entity's identities carry a provider named after its application and itself.
		/// </summary>
		protected EntityBase(AdapterBase application, string name, string displayName, Type identityValueType) : base(name, displayName)
		{
			IdentityProvider	= new IdentityProvider(application.Name, name, identityValueType);
			Associations		= new NamedList<AssociationBase>();
			Reportlets			= new NamedList<ReportletBase>();
		}

		public IIdentityProvider IdentityProvider { get; private set; }
		public NamedList<AssociationBase> Associations { get; private set; }
		public NamedList<ReportletBase> Reportlets { get; private set; }
	}

	public abstract class AssociationBase : NamedBase
	{
		protected AssociationBase(string name, string displayName) : base(name, displayName)
		{
			Queries = new NamedList<QueryBase>();
		}

		public NamedList<QueryBase> Queries { get; private set; }
	}

	public abstract class QueryBase : NamedBase
	{
		protected QueryBase(string name, string displayName) : base(name, displayName)
		{
		}
	}

	/// <summary>
	/// A group of reportlets: each [IntegrationMethod] of the class is one reportlet.
	/// </summary>
	public abstract class ReportletBase : NamedBase
	{
		protected ReportletBase(string name, string displayName) : base(name, displayName)
		{
			Context = new ComponentContext(this);
		}

		public ComponentContext Context { get; private set; }

		/// <summary>
		/// Calls the integration method of that name with those arguments.
		/// </summary>
		public AisDocument GetReportlet(string name, object[] parameters)
		{
			IntegrationMethodContext context = (IntegrationMethodContext) Context.IntegrationMethodContexts[name];
			if (null == context)
			{
				throw new ArgumentException("Unknown reportlet '" + name + "'.", "name");
			}
			return (AisDocument) context.Method.Invoke(this, parameters);
		}

		public abstract AisDocument GetReportletTemplate(string name);
	}

	/// <summary>
	/// A reportlet that the host creates with the collaboration it works in.
	/// </summary>
	public abstract class CompositeReportletBase : ReportletBase, IDisposable
	{
		protected CompositeReportletBase(CollaborationBase parent) : base(null, null)
		{
			Name = DisplayName = GetType().Name;
			Parent = parent;
		}

		public CollaborationBase Parent { get; private set; }

		public override AisDocument GetReportletTemplate(string name)
		{
			return GetCompositeReportletTemplate(name);
		}

		public abstract AisDocument GetCompositeReportletTemplate(string compositeReportletName);

		public virtual void Dispose()
		{
		}
	}

	/// <summary>
	/// Implemented by a component that the host configures through its property pages.
	/// </summary>
	public interface IConfiguration
	{
		object GetConfiguration();
		bool ValidateConfiguration(object configuration);
		void ApplyConfiguration(object configuration);
		PropertyPageDescription[] GetPropertyPageDescriptions();
	}

	/// <summary>
	/// Marks a class that the host creates with the collaboration.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ComponentAttribute : Attribute
	{
		public ComponentAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	/// <summary>
	/// Marks a method that the host may call by name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class IntegrationMethodAttribute : Attribute
	{
	}

	/// <summary>
	/// A value that identifies a record, with the provider that owns it.
	/// </summary>
	public class Identity
	{
		public Identity(IIdentityProvider provider, object value)
		{
			Provider	= provider;
			Value		= value;
		}

		public IIdentityProvider Provider { get; private set; }
		public object Value { get; private set; }
	}
}

namespace AIS2.Adapter.Integration.Data
{
	/// <summary>
	/// Reads through the identities that a query found, in order.
	/// </summary>
	public class IteratorBase
	{
		private readonly IEnumerator<Identity> identities;

		public IteratorBase(IEnumerable<Identity> identities)
		{
			this.identities = identities.GetEnumerator();
		}

		public bool Read()
		{
			return identities.MoveNext();
		}

		public Identity Identity
		{
			get
			{
				return identities.Current;
			}
		}
	}
}

namespace AIS2.Adapter.Integration.Runtime
{
	public interface IIdentityProvider
	{
		Type IdentityValueType { get; }
		string ApplicationName { get; }
		string IdentityName { get; }
	}

	public class IdentityProvider : IIdentityProvider
	{
		public IdentityProvider(string applicationName, string identityName, Type identityValueType)
		{
			ApplicationName		= applicationName;
			IdentityName		= identityName;
			IdentityValueType	= identityValueType;
		}

		public Type IdentityValueType { get; private set; }
		public string ApplicationName { get; private set; }
		public string IdentityName { get; private set; }
	}

	public class IdentityProviderName
	{
		public IdentityProviderName(string applicationName, string identityName)
		{
			ApplicationName	= applicationName;
			IdentityName	= identityName;
		}

		public string ApplicationName { get; private set; }
		public string IdentityName { get; private set; }
	}
}

namespace AIS2.Adapter.Integration.Runtime.Context
{
	/// <summary>
	/// Lists a component's [IntegrationMethod] methods, found by reflection.
	/// </summary>
	public class ComponentContext
	{
		public ComponentContext(object component)
		{
			IntegrationMethodContexts = new NamedList<IIntegrationMethodContext>();
			foreach (MethodInfo method in component.GetType().GetMethods())
			{
				if (method.IsDefined(typeof(IntegrationMethodAttribute), true))
				{
					IntegrationMethodContexts.Add(new IntegrationMethodContext(method));
				}
			}
		}

		public NamedList<IIntegrationMethodContext> IntegrationMethodContexts { get; private set; }
	}

	public interface IIntegrationMethodContext : INamed
	{
		List<IntegrationParameterContext> IntegrationParameterContexts { get; }
	}

	/// <summary>
	/// One integration method: its parameter contexts list the return value first, then each
	/// parameter.
	/// </summary>
	public class IntegrationMethodContext : IIntegrationMethodContext
	{
		public IntegrationMethodContext(MethodInfo method)
		{
			Method = method;
			IntegrationParameterContexts = new List<IntegrationParameterContext>();
			IntegrationParameterContexts.Add(new IntegrationParameterContext(method.ReturnType));
			foreach (ParameterInfo parameter in method.GetParameters())
			{
				IntegrationParameterContexts.Add(new IntegrationParameterContext(parameter.ParameterType));
			}
		}

		public MethodInfo Method { get; private set; }
		public string Name { get { return Method.Name; } }
		public string DisplayName { get { return Method.Name; } }
		public List<IntegrationParameterContext> IntegrationParameterContexts { get; private set; }
	}

	public class IntegrationParameterContext
	{
		public IntegrationParameterContext(Type type)
		{
			Type = type;
		}

		public Type Type { get; private set; }
	}
}
