/*
 * Holds the connection data for one mounted storage location (path, optional domain, credentials,
 * drive letter, owning recording server and whether it is a UNC share or a drive) and converts it
 * to and from a <DriveMount> XML element. FromXElement fills an existing instance in place and
 * normalises the drive letter and path, while ToXElement writes the same child elements back.
 * Equals and GetHashCode use the same set of fields, so equal instances also hash alike.
 * MountTypeName is the string bridge that both XML methods and equality use to reach Type.
 */
using System;
using System.Xml.Linq;

namespace RecordingServerBase
{
    #region Class DriveMount

    /// <summary>
    /// Enthählt das Drive Mapping für das aufnehmende Videoaufnahmemodul, welches von der Videoaufnahmekomponente benötigt wird.
    /// </summary>
    public class DriveMount
    {
        #region Property Declarations

        public int ID { get; set; }
        public string Path { get; set; }
        public string Domain { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Stored as given by the constructors; only FromXElement upper-cases it.
        /// </summary>
        public char DriveLetter { get; set; }
        /// <summary>
        /// The five-argument constructor stores -1 here; FromXElement keeps the current value when
        /// the XML has no RecordingServerID element.
        /// </summary>
        public int RecordingServerID { get; set; }
        /// <summary>
        /// No constructor sets this, so it starts at the enum's first member, UNC, until
        /// MountTypeName or this setter changes it.
        /// </summary>
        public MountType Type { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Chains through the five-argument constructor, giving ID 0, empty path, domain and
        /// credentials, drive letter 'S' and RecordingServerID -1.
        /// </summary>
        public DriveMount()
            : this( 0, string.Empty, string.Empty, string.Empty, 'S')
        {}
       

        public DriveMount(int id, string path, string username, string password, char driveLetter)
            : this( id, path, string.Empty, username, password, driveLetter, -1)
        { }
        
        public DriveMount(int id, string path, string domain, string username, string password, char driveLetter, int recordingServerID)
        {
            ID = id;
            Path = path;
            Domain = domain;
            Username = username;
            Password = password;
            DriveLetter = driveLetter;
            RecordingServerID = recordingServerID;
        }

        public override string ToString()
        {
            // Produces e.g. "3 - S: - \\server\share" for ID 3, drive S and that path.
            return string.Format("{0} - {1}: - {2}", ID, DriveLetter, Path);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            DriveMount dm = obj as DriveMount;
            if(dm == null)
            {
                return false;
            }

            try
            {
                // ID is left out of the comparison, so two mounts that differ only in ID are
                // equal; Type is compared through its name string.
                return (Path == dm.Path && Domain == dm.Domain && Username == dm.Username && Password == dm.Password
                    && DriveLetter == dm.DriveLetter && RecordingServerID == dm.RecordingServerID && MountTypeName == dm.MountTypeName);
            }
            catch (Exception ex)
            {
                Resource.Logger.Add("DriveMount", "Equals", ex.ToString(), LogLevelType.Error);
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Combines the same fields as Equals, ID excluded, with the 17/37 multiply-add scheme;
            // the arithmetic wraps silently in the default unchecked context. A null string
            // property throws on its GetHashCode, which is logged, and the hash built up to that
            // point is returned.
            int hash = 17;
            try
            {
                hash = hash * 37 + Path.GetHashCode();
                hash = hash * 37 + Domain.GetHashCode();
                hash = hash * 37 + Username.GetHashCode();
                hash = hash * 37 + Password.GetHashCode();
                hash = hash * 37 + DriveLetter.GetHashCode();
                hash = hash * 37 + RecordingServerID.GetHashCode();
                hash = hash * 37 + MountTypeName.GetHashCode();
            }
            catch (Exception ex)
            {
                Resource.Logger.Add("DriveMount", "GetHashCode", ex.ToString(), LogLevelType.Error);
            }

            return hash;
        }

        #endregion

        public string MountTypeName
        {
            get
            {
                return Type.ToString();
            }
            set
            {
                try
                {
                    // Enum.Parse is case-sensitive here, so "Drive" matches but "drive" does not;
                    // an unknown or null name is logged and Type keeps its previous value.
                    Type = (MountType)Enum.Parse(typeof(MountType), value);
                }
                catch
                {
                    Resource.Logger.Add("DriveMount", "MountTypeName", String.Format("unknown mount Type codec: {0}", value), LogLevelType.Error);
                }
            }
        }

        #region XML

        /// <summary>
        /// Convert this object into an XML representation;
        /// </summary>
        /// <returns></returns>
        public XElement ToXElement()
        {
            try
            {
                // create an element for this object
                XElement element = new XElement("DriveMount");

                // Convert all properties into XML sub-elements

                element.Add(new XElement("ID", ID));
                element.Add(new XElement("Path", Path));
                element.Add(new XElement("Domain", Domain));
                element.Add(new XElement("Username", Username));
                element.Add(new XElement("Password", Password));
                element.Add(new XElement("DriveLetter", DriveLetter));
                element.Add(new XElement("RecordingServerID", RecordingServerID));
                // Type is written as its name, e.g. "UNC", which the MountTypeName setter parses
                // back on reading.
                element.Add(new XElement("Type", MountTypeName));
                
                // Return the object representation as XML
                return element;
            }
            catch (Exception ex)
            {
                Resource.Logger.Add("DriveMount", "ToXElement", ex.ToString(), LogLevelType.Error);
            }

            return null;
        }


        /// <summary>
        /// Convert an XML element into an object of this type
        /// </summary>
        /// <param name="driveMount">The XML representation of the object</param>
        /// <returns></returns>
        public bool FromXElement(XElement driveMount)
        {
            // A missing required child element or a non-numeric ID throws, is logged and yields
            // false; properties assigned before the failing step keep their new values, so the
            // instance can be left partly updated.
            try
            {
                // Convert XML-Element in properties

                ID = Int32.Parse(driveMount.Element("ID").Value);
                Path = driveMount.Element("Path").Value;
                Domain = driveMount.Element("Domain").Value;
                Username = driveMount.Element("Username").Value;
                Password = driveMount.Element("Password").Value;
                // Takes only the first character, upper-cased, so "d:" becomes 'D'; an empty value
                // throws and makes the method return false.
                DriveLetter = driveMount.Element("DriveLetter").Value.ToUpper()[0];
                if (driveMount.Element("RecordingServerID") != null)
                {
                    RecordingServerID = Int32.Parse(driveMount.Element("RecordingServerID").Value);
                }               
                // An unknown Type value is logged by the setter but does not make this method
                // return false.
                MountTypeName = driveMount.Element("Type").Value;

                // TrimEnd removes every trailing backslash, so "\\server\share\" becomes
                // "\\server\share" and "C:\" becomes "C:".
                if (Path.EndsWith("\\"))
                {
                    Path = Path.TrimEnd( new char[]{'\\'} );
                }


                // Return, everything went well
                return true;
            }
            catch (Exception ex)
            {
                Resource.Logger.Add("DriveMount", "FromXElement", ex.ToString(), LogLevelType.Error);
            }

            // Return, there were problems during conversion
            return false;
        }
        #endregion


        /// <summary>
        /// Unlike the MountTypeName setter, an unrecognised or null name falls back to UNC after
        /// logging instead of keeping an earlier value.
        /// </summary>
        public static MountType GetMountTypeByName(string name)
        {
            try
            {
                return (MountType)Enum.Parse(typeof(MountType), name);
            }
            catch
            {
                Resource.Logger.Add("DriveMount", "GetMountTypeByName", String.Format("unknown mount type: {0} - using UNC", name), LogLevelType.Error);
            }

            return MountType.UNC;
        }

        public enum MountType
        {
            UNC,
            Drive
        }
    }
    #endregion
}
