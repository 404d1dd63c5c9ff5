using System;
using System.Collections;
using System.Management;

namespace Microsoft.Ads
{
	/// <summary>
	/// Represents a collection of Image objects. This class creates the collection of Image
	/// objects managed by the WMI Provider ****.
	/// </summary>
	public class ImageCollection : CollectionBase
	{
		/// <summary>
		/// Initializes a new instance of the ImageCollection class with the specified parameters.
		/// </summary>
		public ImageCollection()
		{		
		}

		/// <summary>
		/// Adds a Image object to the collection.
		/// <param name="Image">The Image to add to the collection specified as a Image.</param>
		/// </summary>
		public void Add(Image Image)
		{
			this.List.Add(Image); 
		}

		/// <summary>
		/// Removes the specified Image from the collection.
		/// <param name="Image">The Image to remove from the collection as a Image.</param>
		/// </summary>
		public void Remove(Image Image)
		{
			this.List.Remove(Image); 
		}

		/// <summary>
		/// Gets the Image at the specified position within the collection.
		/// <param name="index">The zero-based position of the Image to retrieve from the collection.</param>
		/// </summary>
		public virtual Image this[int index]
		{
			get { return (Image)(List[index]); }
		}
		public virtual Image this[string name]
		{
			get
			{
				foreach(Image image in List)
					if (String.Compare(image.Name, name, false) == 0)
						return image;
				return null;
			}
		}
		public static ImageCollection Load()
		{
			try
			{
				String strQuery = "SELECT * FROM Images";
			
				ManagementObjectSearcher MyEnum
					= new ManagementObjectSearcher(AdsSystem.AdsScope, new ObjectQuery(strQuery));

				ImageCollection imageColl = new ImageCollection();
				foreach (ManagementObject Image in MyEnum.Get())
					imageColl.Add(Microsoft.Ads.Image.FromManagementObject(Image));
				
				return imageColl;
			}
			catch (Exception)
			{
				// The original exception is not kept as the inner exception here.
				throw new Exception("Error loading Images.");
			}
		}
	}

	/// <summary>
	/// Represents a single Image instance. This class is a wrapper around the WMI system running
	/// on Windows...
	/// </summary>
	public class Image
	{
		//
		// Private variables
		//
		internal string _name;
		internal string _description;
		internal ImageVariableCollection _userVariables;
		internal ImageVariableCollection _systemVariables;

		/// <summary>
		/// Default Constructor
		/// </summary>
		public Image() { }

		//
		// Property accessors
		//

		/// <summary>
		/// Gets the image name
		/// </summary>
		public string Name { get { return _name; } }

		/// <summary>
		/// Gets/Sets the image description
		/// </summary>
		public string Description { get { return _description;} set { _description = value; } }

		/// <summary>
		/// Gets the User Variables collection. If the image is a new object, then it will return 
		/// an empty collection.
		/// </summary>
		public ImageVariableCollection UserVariables
		{
			// User and system variables are loaded and cached separately by namespace.
			get
			{
				// See if its already been loaded
				if (_userVariables != null)
					return _userVariables;

				// Let's load it...
				_userVariables = ImageVariableCollection.Load(this, "user");
				return _userVariables;
			}
		}

		/// <summary>
		/// Gets the system variables collection file...
		/// </summary>
		public ImageVariableCollection SystemVariables
		{
			get
			{
				// See if its already been loaded
				if (_systemVariables != null)
					return _systemVariables;

				// Let's load it...
				_systemVariables = ImageVariableCollection.Load(this, "system");
				return _systemVariables;
			}
		}

		/// <summary>
		/// This function Returns the WMI object for this image
		/// </summary>
		public ManagementObject NativeObject
		{
			get
			{
				if (this.Name == null)
					return null;

				// A new WMI object is built on every access and the name goes in escaped. When
				// Name is null this returns null, and Delete and SetInfo would then throw.
				return (new ManagementObject(AdsSystem.AdsScope, new ManagementPath(string.Format("Images.Name='{0}'", AdsSystem.EscapeWql(Name))), null));
			}
		}
		//
		//////////////////////////////////////////
		//
		// Instance Methods
		//
		//////////////////////////////////////////
		//

		/// <summary>
		/// This method deletes the image from ADS
		/// </summary>
		public void Delete()
		{
			this.NativeObject.Delete();
		}

		/// <summary>
		/// This function writes the in-memory information for the image back to the native object interface. Use
		/// this function after performing an additional operation that you need saved back into the image object.
		/// </summary>
		public void SetInfo()
		{
			ManagementObject obj = this.NativeObject;
			obj["Description"] = _description;
			obj.Put();
		}

		/// <summary>
		/// This function renames the name of the current image
		/// </summary>
		/// <param name="newName"></param>
		public void Rename(string newName)
		{
			try 
			{
				ManagementObject obj = NativeObject;
				ManagementBaseObject inParams = obj.GetMethodParameters("Rename");
				inParams["imageName"] = newName;
				obj.InvokeMethod("Rename",inParams, null);
				// The local name changes only after the provider call succeeds, so later
				// NativeObject paths use the new name. Cached variable collections still belong to
				// the old name.
				_name = newName;
			}
			catch (Exception ex)
			{
				// The message says Execute even though this is a rename; only the wrapped inner
				// exception tells the two apart.
				throw new ApplicationException("Error during Execute: " + ex.Message, ex);
			}
		}

		/// <summary>
		/// This method pushes a "Retrieve" job with the given Image and a specified destination path.
		/// </summary>
		/// <param name="destinationPath">Local path on the RIS Image server where to store the retrieved image.</param>
		public void Retrieve(string destinationPath)
		{
			try 
			{
				ManagementObject obj = NativeObject;
				ManagementBaseObject inParams = obj.GetMethodParameters("Retrieve");
				inParams["DestinationPath"] = destinationPath;
				obj.InvokeMethod("Retrieve",inParams, null);
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Error during Execute: " + ex.Message, ex);
			}
		}

		/// <summary>
		/// This API method is used to add a new WDS image to the server from an existing RIS/RPS image source.
		/// </summary>
		/// <param name="name">New name of the Image</param>
		/// <param name="description">New description of the image</param>
		/// <param name="sourcePath">Fully qualified local path to the original directory of the source image</param>
		public static void Add(string name, string description, string sourcePath)
		{
			try
			{
				// Add is a static method on the Images class, so no instance path is needed.
				ManagementClass manImageClass = new ManagementClass(AdsSystem.AdsScope, new ManagementPath("Images"), null);
				ManagementBaseObject InParams = manImageClass.GetMethodParameters("Add");

				InParams["Name"]			= name;
				InParams["Description"]		= description;
				InParams["SourcePath"]		= sourcePath;

				manImageClass.InvokeMethod("Add", InParams, null);
			}
			catch (Exception ex)
			{
				throw new ApplicationException("Unable to add image: " + ex.Message, ex);
			}
		}

		//
		///////////////////////////////////////////////
		//
		// Static Methods
		//
		///////////////////////////////////////////////
		//

		/// <summary>
		/// Returns a Image object given an image name
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public static Image GetImage(string name)
		{
			Image im = new Image();
			im._name = name;
			// The name is set first because NativeObject needs it to build the path. An unknown
			// name fails when the properties are read.
			im._FromManagementObject(im.NativeObject);
			return im;
		}

		/// <summary>
		/// Initializes a image instance from a MOF
		/// </summary>
		/// <param name="image"></param>
		/// <returns></returns>
		public static Image FromManagementObject(ManagementObject image)
		{
			Image i = new Image();
			i._FromManagementObject(image);
			return i;
		}
		private void _FromManagementObject(ManagementObject image)
		{
			_name = (string)image["name"];
			_description = (string)image["description"];
		}
	}

	#region ImageVariableCollection block
	/// <summary>
	/// Represents a collection of ImageVariable objects. This class creates the collection of ImageVariable
	/// objects managed by the WMI Provider **** that are a child of a Image object.
	/// </summary>
	public class ImageVariableCollection : VariableCollection
	{
		/// <summary>
		/// Initializes a new instance of the ImageVariableCollection class with the specified parameters.
		/// </summary>
		public ImageVariableCollection(Image d) : base(d)
		{		
		}

		/// <summary>
		/// Adds a ImageVariable object to the collection.
		/// <param name="ImageVariable">The ImageVariable to add to the collection specified as a ImageVariable.</param>
		/// </summary>
		public void Add(ImageVariable ImageVariable)
		{
			this.List.Add(ImageVariable); 
		}

		/// <summary>
		/// Removes the specified ImageVariable from the collection.
		/// <param name="ImageVariable">The ImageVariable to remove from the collection as a ImageVariable.</param>
		/// </summary>
		public void Remove(ImageVariable ImageVariable)
		{
			this.List.Remove(ImageVariable); 
		}
		public static ImageVariableCollection Load(Image d, string nameSpace)
		{
			try
			{
				// Both the image name and the namespace are escaped because each sits inside a
				// quoted WQL literal.
				String strQuery = string.Format("SELECT * FROM ImageVariables where ImageName = '{0}' and NameSpace ='{1}'", AdsSystem.EscapeWql(d.Name), AdsSystem.EscapeWql(nameSpace));
			
				ManagementObjectSearcher MyEnum
					= new ManagementObjectSearcher(AdsSystem.AdsScope, new ObjectQuery(strQuery));

				ImageVariableCollection ImageVariableColl = new ImageVariableCollection(d);
				foreach (ManagementObject ImageVariable in MyEnum.Get())
					ImageVariableColl.Add(Microsoft.Ads.ImageVariable.FromManagementObject(d, ImageVariable));
				
				return ImageVariableColl;
			}
			catch (Exception)
			{
				throw new Exception("Error loading Image Variables.");
			}
		}
		public override Variable Create(string name, string strValue, bool bEncrypted)
		{
			// The _parent of this collection must be an Image, as set by the constructor.
			ImageVariable V = ImageVariable.Create((Image)_parent, name, strValue, bEncrypted);
			this.Add(V);
			return V;
		}

	}
	#endregion
}
