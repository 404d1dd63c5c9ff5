using System;
using System.Management;
namespace Microsoft.Ads
{
    /// <summary>
    /// Variable attached to an Image. Has a Value.
    /// These are used for configuration of the device
    /// </summary>
    public class ImageVariable :Variable
    {
        /// <summary>
        /// Name of Image as held by Native WMI Object
        /// Used when parent is null;
        /// </summary>
        internal string _imageName = null;

        /// <summary>
        /// Default constructor for ImageVariable
        /// </summary>
        public ImageVariable()
            : base()
        {
            // Without an image or a name, the Image getter returns null and NativeObject returns
            // null.
            Parent = null;
            _imageName = null;
        }

        /// <summary>
        /// Image Variable Constructor that takes image
        /// This is used to create these from the Image class
        /// </summary>
        /// <param name="img">Image Object</param>
        public ImageVariable(Image img)
            : base()
        {
            // The name is cached so the Image getter can look the image up again after Parent is
            // cleared.
            Parent = img;
            if (img != null)
            {
                _imageName = img.Name;
            }

            // Only the Image constructor sets the namespace. The default constructor leaves
            // whatever Variable sets.
            NameSpace = "user"; /**< Set NameSpace always to "user" for image devices*/
        }
        /// <summary>
        /// parent can't be set from within Variable
        /// must be set here through it's setter
        /// </summary>
        public Image Image
        {
            get
            {
                // This loads lazily. When only the name is known, the image is fetched once
                // through Image.GetImage and kept in Parent.
                if (Parent == null)
                {
                    if (_imageName == null)
                    {
                        return null;
                    }
                    else
                    {
                        Parent = Image.GetImage(_imageName);
                        return (Image)Parent;
                    }
                }
                else
                {
                    return (Image)Parent;
                }
            }
            set
            {
                // Parent and _imageName are kept in step, so a later null Parent does not bring
                // back a stale name.
                Parent = value;
                if (value != null)
                {
                    _imageName = value.Name;
                }
                else
                {
                    _imageName = null;
                }
            }
        }

        public string ImageName
        {
            get { return _imageName; }
            // This setter changes only the name, not Parent. While Parent is set, the Image getter
            // ignores this value.
            set { _imageName = value; }
        }


        //============================================================
        /// <summary> 
        /// Get the native WMI Object 
        /// </summary> 
        //============================================================ 

        public override ManagementObject NativeObject
        {
            get
            {
                if (Name == null) return null;
                // The path is built from Parent.Name, not _imageName, so a variable that knows
                // only the image name has no native object until Image has been read.
                if (Parent == null) return null;

                return new ManagementObject(AdsSystem.AdsScope,new ManagementPath(
                    string.Format("ImageVariables.Name='{0}',ImageName='{1}',Namespace='{2}'",AdsSystem.EscapeWql(Name),AdsSystem.EscapeWql(((Image)Parent).Name),AdsSystem.EscapeWql(NameSpace))),null);
            }
        }


        //============================================================
        /// <summary> 
        /// Create a new WMI Class for this type of object
        /// </summary> 
        //============================================================ 
        public static ImageVariable Create(Image image, string name, string strValue,bool bEncrypted)
        {
            ManagementClass j = new ManagementClass(AdsSystem.AdsScope, new ManagementPath("ImageVariables"), null);
            ManagementObject o = j.CreateInstance();
            o["ImageName"] = image.Name;
            o["NameSpace"] = "User";
            o["Name"] = name;
            o["Value"] = strValue;
            // Both branches set ReadWrite. Encrypted values also OR in ReadWriteEncrypted.
            o["Attribute"] = (Variable.AttributeValue)(bEncrypted ? (int)ImageVariable.AttributeValue.ReadWrite | (int)ImageVariable.AttributeValue.ReadWriteEncrypted : (int)ImageVariable.AttributeValue.ReadWrite);
            o.Put();
            // The instance just written is read back, so the returned object holds the fields as
            // stored.
            return FromManagementObject(image, o);
        }

        /// <summary>
        /// Create a new ImageVariable from a Managment Object
        /// </summary>
        /// <param name="parent">Parent Image Class</param>
        /// <param name="ImageVariable">Managment Object</param>
        /// <returns></returns>
        public static ImageVariable FromManagementObject(Image parent,ManagementObject ImageVariable)
        {
            ImageVariable svn = new ImageVariable(parent);
            svn._FromManagementObject(ImageVariable);
            return svn;
        }

        /// <summary>
        /// Load this object from a management Object
        /// </summary>
        /// <param name="ImageVariable">native object</param>
        private void _FromManagementObject(ManagementObject ImageVariable)
        {
            _imageName = (string)ImageVariable["ImageName"];
            _namespace = (string)ImageVariable["namespace"];
            _name = (string)ImageVariable["name"];
            // The WMI attribute arrives as uint, so it is unboxed as uint before the enum cast. A
            // missing value would throw.
            _attribute =(Variable.AttributeValue)((uint)ImageVariable["attribute"]);
            _value = (string)ImageVariable["Value"];
        }
    }
}
