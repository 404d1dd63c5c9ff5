// Stand-in for the Microsoft.Win32.Security library (a managed wrapper of Win32 security
// descriptors, ACLs, ACEs and SIDs), which no package registry serves. Only the members that the
// library and the site call are here; the binary format and account-name lookup are handed on to
// System.Security.AccessControl and System.Security.Principal.
using System;
using System.Collections;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Microsoft.Win32.Security
{
	/// <summary>
	/// Access rights held by an ACE.
	/// </summary>
	[Flags]
	public enum AccessType : uint
	{
	}

	/// <summary>
	/// An account, resolved from a name (or a SID string) when it is built.
	/// </summary>
	public class Sid
	{
		private SecurityIdentifier _sid;

		/// <summary>
		/// Resolves the account name; an unknown name throws.
		/// </summary>
		public Sid(string name)
		{
			if (name.StartsWith("S-1-", StringComparison.OrdinalIgnoreCase))
				_sid = new SecurityIdentifier(name);
			else
				_sid = (SecurityIdentifier)new NTAccount(name).Translate(typeof(SecurityIdentifier));
		}

		internal Sid(SecurityIdentifier sid)
		{
			_sid = sid;
		}

		internal SecurityIdentifier Identifier { get { return _sid; } }

		public static bool operator ==(Sid a, Sid b)
		{
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return ReferenceEquals(a, b);
			return a._sid == b._sid;
		}

		public static bool operator !=(Sid a, Sid b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == (obj as Sid);
		}

		public override int GetHashCode()
		{
			return _sid.GetHashCode();
		}

		/// <summary>
		/// The account name where it can be looked up, else the SID string.
		/// </summary>
		public override string ToString()
		{
			try
			{
				return _sid.Translate(typeof(NTAccount)).Value;
			}
			catch (Exception)
			{
				return _sid.Value;
			}
		}
	}

	/// <summary>
	/// One access control entry.
	/// </summary>
	public class Ace
	{
		private Sid _sid;
		private AccessType _accessType;
		private bool _allowed;

		internal Ace(Sid sid, AccessType accessType, bool allowed)
		{
			_sid = sid;
			_accessType = accessType;
			_allowed = allowed;
		}

		public Sid Sid { get { return _sid; } }

		public AccessType AccessType
		{
			get { return _accessType; }
			set { _accessType = value; }
		}

		internal CommonAce ToNative()
		{
			return new CommonAce(AceFlags.None, _allowed ? AceQualifier.AccessAllowed : AceQualifier.AccessDenied,
				unchecked((int)_accessType), _sid.Identifier, false, null);
		}
	}

	/// <summary>
	/// An ACE that allows access.
	/// </summary>
	public class AceAccessAllowed : Ace
	{
		public AceAccessAllowed(Sid sid, AccessType accessType) : base(sid, accessType, true)
		{
		}
	}

	/// <summary>
	/// A discretionary ACL: an ordered list of ACEs.
	/// </summary>
	public class Dacl : IEnumerable
	{
		private ArrayList _aces = new ArrayList();

		public Dacl()
		{
		}

		internal Dacl(RawAcl acl)
		{
			if (acl == null)
				return;
			foreach (GenericAce ace in acl)
			{
				CommonAce common = ace as CommonAce;
				if (common != null)
					_aces.Add(new Ace(new Sid(common.SecurityIdentifier), unchecked((AccessType)common.AccessMask),
						common.AceQualifier == AceQualifier.AccessAllowed));
			}
		}

		public int Count { get { return _aces.Count; } }

		public Ace GetAce(int index)
		{
			return (Ace)_aces[index];
		}

		public void AddAce(Ace ace)
		{
			_aces.Add(ace);
		}

		public void RemoveAt(int index)
		{
			_aces.RemoveAt(index);
		}

		public IEnumerator GetEnumerator()
		{
			return _aces.GetEnumerator();
		}

		internal RawAcl ToNative()
		{
			RawAcl acl = new RawAcl(GenericAcl.AclRevision, _aces.Count);
			for (int i = 0; i < _aces.Count; i++)
				acl.InsertAce(i, GetAce(i).ToNative());
			return acl;
		}
	}

	/// <summary>
	/// A self-relative security descriptor.
	/// </summary>
	public class SecurityDescriptor
	{
		private RawSecurityDescriptor _native;
		private Dacl _dacl;

		public SecurityDescriptor(byte[] data)
		{
			_native = new RawSecurityDescriptor(data, 0);
			_dacl = new Dacl(_native.DiscretionaryAcl);
		}

		public Dacl Dacl
		{
			get { return _dacl; }
			set { _dacl = value; }
		}

		/// <summary>
		/// The descriptor in its binary form, holding the current DACL.
		/// </summary>
		public byte[] GetNativeSecurityDescriptor()
		{
			RawSecurityDescriptor sd = new RawSecurityDescriptor(_native.ControlFlags | ControlFlags.DiscretionaryAclPresent,
				_native.Owner, _native.Group, _native.SystemAcl, _dacl == null ? null : _dacl.ToNative());
			byte[] data = new byte[sd.BinaryLength];
			sd.GetBinaryForm(data, 0);
			return data;
		}
	}
}
