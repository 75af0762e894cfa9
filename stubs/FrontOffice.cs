// Stand-in for the front office application's adapter (FrontOffice.Adapter), which is not to be
// had here: accounts and their associations to records of other applications, in memory.
using System.Collections.Generic;

using AIS2.Adapter.Integration;
using AIS2.Adapter.Integration.Data;
using AIS2.Adapter.Integration.Runtime;

using FrontOffice.Adapter.Entities.Account;
using FrontOffice.Adapter.Entities.Account.Association;

namespace FrontOffice.Adapter
{
	public class FrontOfficeAdapter : AdapterBase
	{
		public FrontOfficeAdapter(string name, string displayName) : base(name, displayName)
		{
			Entities.Add(new Accounts(this));
		}
	}
}

namespace FrontOffice.Adapter.Entities.Account
{
	/// <summary>
	/// The accounts; their identity values are strings.
	/// </summary>
	public class Accounts : EntityBase
	{
		public Accounts(AdapterBase application) : base(application, "Accounts", "Accounts", typeof(string))
		{
			Associations.Add(new AccountAssociations(application));
		}
	}
}

namespace FrontOffice.Adapter.Entities.Account.Association
{
	/// <summary>
	/// One row: an account linked to the record IdentityValue of the identity IdentityName in the
	/// application IdentityApplicationName.
	/// </summary>
	public class AccountAssociationDocument
	{
		public AccountAssociationDocument(Identity identity, Identity account, string identityApplicationName, string identityName, string identityValue)
		{
			Identity				= identity;
			Account					= account;
			IdentityApplicationName	= identityApplicationName;
			IdentityName			= identityName;
			IdentityValue			= identityValue;
		}

		public Identity Identity { get; private set; }
		public Identity Account { get; private set; }
		public string IdentityApplicationName { get; private set; }
		public string IdentityName { get; private set; }
		public string IdentityValue { get; private set; }
	}

	public class AccountAssociations : AssociationBase
	{
		private readonly List<AccountAssociationDocument> rows;
		private readonly IIdentityProvider identityProvider;

		public AccountAssociations(AdapterBase application) : base("AccountAssociations", "Account Associations")
		{
			rows				= new List<AccountAssociationDocument>();
			identityProvider	= new IdentityProvider(application.Name, Name, typeof(int));
			Queries.Add(new AccountAssociationQueries(rows));
		}

		/// <summary>
		/// Adds a row; its identity value is its position.
		/// </summary>
		public Identity Add(Identity account, string identityApplicationName, string identityName, string identityValue)
		{
			Identity identity = new Identity(identityProvider, rows.Count);
			rows.Add(new AccountAssociationDocument(identity, account, identityApplicationName, identityName, identityValue));
			return identity;
		}

		public object GetDocument(Identity identity)
		{
			return rows[(int) identity.Value];
		}
	}

	public class AccountAssociationQueries : QueryBase
	{
		private readonly List<AccountAssociationDocument> rows;

		public AccountAssociationQueries(List<AccountAssociationDocument> rows) : base("AccountAssociationQueries", "Account Association Queries")
		{
			this.rows = rows;
		}

		/// <summary>
		/// The identities of the account's rows that link to that application, in the order they
		/// were added.
		/// </summary>
		public IteratorBase ListReferencedFromAccountForBackOffice(Identity accountId, string backOfficeApplicationName)
		{
			List<Identity> result = new List<Identity>();
			foreach (AccountAssociationDocument row in rows)
			{
				if (Equals(row.Account.Value, accountId.Value) && row.IdentityApplicationName == backOfficeApplicationName)
				{
					result.Add(row.Identity);
				}
			}
			return new IteratorBase(result);
		}
	}
}
