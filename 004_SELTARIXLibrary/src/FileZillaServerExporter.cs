/*
 * Produces a site-list XML document from server entries. AddServer collects FileZillaServer
 * settings objects in call order, and GetXml turns each one into a FileZilla3Server through
 * ToXmlSchema. It then wraps them in a FileZilla3 root that carries the version and platform
 * attributes, and serializes that root with XmlSerializer into a memory stream. The FileZilla3
 * types are plain serialization shapes whose property names become element names; defaults and the
 * password encoding are applied only in FileZillaServer. Nothing is validated, so bad entries
 * surface only when GetXml runs.
 */
using System.Xml.Serialization;
using System;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace SELTARIX.Library
{
    public class FileZillaServerExporter
    {
        public string Version { get; set; }
        public string Platform { get; set; }

        /// <summary>
        /// Both values are written verbatim as the version and platform attributes of the root
        /// element.
        /// </summary>
        public FileZillaServerExporter(string version="3.27.1", string platform="windows")
        {
            this.Version = version;
            this.Platform = platform;
        }

        /// <summary>
        /// Export order equals the order of AddServer calls; duplicates are kept.
        /// </summary>
        List<FileZillaServer> servers = new List<FileZillaServer>();

        public void AddServer(FileZillaServer server)
        {
            // A null server is accepted here and fails with NullReferenceException only when
            // GetXml calls ToXmlSchema on it.
            servers.Add(server);
        }
        /// <summary>
        /// All settings other than those passed here take the field defaults of FileZillaServer.
        /// </summary>
        public void AddServer(string name, string host, string user, string password, string remoteDir)
        {
            servers.Add(new FileZillaServer(name, host, user, password, remoteDir));
        }

        /// <summary>
        /// Each call builds a fresh document from the current list, so servers added later appear
        /// only in later streams; the returned stream belongs to the caller.
        /// </summary>
        public Stream GetXml()
        {
            return saveXml<FileZilla3>(fillXmlSchema());
        }

        private FileZilla3 fillXmlSchema()
        {
            FileZilla3 x=new FileZilla3();
            List<FileZilla3Server> fz = new List<FileZilla3Server>();

            x.version = this.Version;
            x.platform = this.Platform;

            // An empty list still yields a root with an empty Servers element, because the array
            // is empty rather than null.
            foreach(var s in this.servers)
            {
                fz.Add(s.ToXmlSchema());
            }
            x.Servers = fz.ToArray();

            return x;
        }
        /// <summary>
        /// T chooses the serializer's root type while obj is untyped; XmlSerializer throws
        /// InvalidOperationException if obj is not a T.
        /// </summary>
        private Stream saveXml<T>(object obj) where T : class
        {
            MemoryStream stream = new MemoryStream();
            stream.Seek(0, SeekOrigin.Begin);
            XmlSerializer s = new XmlSerializer(typeof(T));
            TextWriter w = new StreamWriter(stream);
            s.Serialize(w, obj);
            stream.Flush();
            // Rewinds after writing so the caller reads the document from the first byte.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// The class name becomes the root element name, with version and platform as attributes
        /// and each server nested as Servers/Server.
        /// </summary>
        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
        public class FileZilla3 {

            private FileZilla3Server[] serversField;

            private string versionField;

            private string platformField;

            [System.Xml.Serialization.XmlArrayItemAttribute("Server", IsNullable=false)]
            public FileZilla3Server[] Servers {
                get {
                    return this.serversField;
                }
                set {
                    this.serversField = value;
                }
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string version {
                get {
                    return this.versionField;
                }
                set {
                    this.versionField = value;
                }
            }

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string platform {
                get {
                    return this.platformField;
                }
                set {
                    this.platformField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        public class FileZilla3Server {

            private string hostField;

            private int portField;

            private int protocolField;

            private int typeField;

            private string userField;

            private FileZilla3ServerPass passField;

            private int logontypeField;

            private int timezoneOffsetField;

            private string pasvModeField;

            private int maximumMultipleConnectionsField;

            private string encodingTypeField;

            private int bypassProxyField;

            private string nameField;

            /// <summary>
            /// Comments and LocalDir are typed object but receive strings from FileZillaServer; a
            /// null value produces no element.
            /// </summary>
            private object commentsField;

            private int colourField;

            private object localDirField;

            private string remoteDirField;

            private int syncBrowsingField;

            private int directoryComparisonField;

            public string Host {
                get {
                    return this.hostField;
                }
                set {
                    this.hostField = value;
                }
            }

            public int Port {
                get {
                    return this.portField;
                }
                set {
                    this.portField = value;
                }
            }

            public int Protocol {
                get {
                    return this.protocolField;
                }
                set {
                    this.protocolField = value;
                }
            }

            public int Type {
                get {
                    return this.typeField;
                }
                set {
                    this.typeField = value;
                }
            }

            public string User {
                get {
                    return this.userField;
                }
                set {
                    this.userField = value;
                }
            }

            /// <summary>
            /// Pass is its own type so it can carry an encoding attribute next to the text value.
            /// </summary>
            public FileZilla3ServerPass Pass {
                get {
                    return this.passField;
                }
                set {
                    this.passField = value;
                }
            }
 
            public int Logontype {
                get {
                    return this.logontypeField;
                }
                set {
                    this.logontypeField = value;
                }
            }

            public int TimezoneOffset {
                get {
                    return this.timezoneOffsetField;
                }
                set {
                    this.timezoneOffsetField = value;
                }
            }

            public string PasvMode {
                get {
                    return this.pasvModeField;
                }
                set {
                    this.pasvModeField = value;
                }
            }

            public int MaximumMultipleConnections {
                get {
                    return this.maximumMultipleConnectionsField;
                }
                set {
                    this.maximumMultipleConnectionsField = value;
                }
            }

            public string EncodingType {
                get {
                    return this.encodingTypeField;
                }
                set {
                    this.encodingTypeField = value;
                }
            }

            public int BypassProxy {
                get {
                    return this.bypassProxyField;
                }
                set {
                    this.bypassProxyField = value;
                }
            }

            public string Name {
                get {
                    return this.nameField;
                }
                set {
                    this.nameField = value;
                }
            }

            public object Comments {
                get {
                    return this.commentsField;
                }
                set {
                    this.commentsField = value;
                }
            }

            public int Colour {
                get {
                    return this.colourField;
                }
                set {
                    this.colourField = value;
                }
            }

            public object LocalDir {
                get {
                    return this.localDirField;
                }
                set {
                    this.localDirField = value;
                }
            }

            public string RemoteDir {
                get {
                    return this.remoteDirField;
                }
                set {
                    this.remoteDirField = value;
                }
            }

            public int SyncBrowsing {
                get {
                    return this.syncBrowsingField;
                }
                set {
                    this.syncBrowsingField = value;
                }
            }

            public int DirectoryComparison {
                get {
                    return this.directoryComparisonField;
                }
                set {
                    this.directoryComparisonField = value;
                }
            }
        }

        [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
        public class FileZilla3ServerPass {
            private string encodingField;

            private string valueField;

            [System.Xml.Serialization.XmlAttributeAttribute()]
            public string encoding {
                get {
                    return this.encodingField;
                }
                set {
                    this.encodingField = value;
                }
            }

            [System.Xml.Serialization.XmlTextAttribute()]
            public string Value {
                get {
                    return this.valueField;
                }
                set {
                    this.valueField = value;
                }
            }
        }


        /// <summary>
        /// Mutable settings for one server entry; the public fields hold defaults that are copied
        /// into the XML unless the caller changes them after construction.
        /// </summary>
        public class FileZillaServer
        {
            public int Port = 21;
            public int Protocol = 6;
            public int Type = 0;
            public int Logontype = 1;
            public int TimezoneOffset = 0;
            /// <summary>
            /// Copied to PasvMode in the XML; the field name differs from the XML element name.
            /// </summary>
            public string PassiveMode = "MODE_DEFAULT";
            public int MaximumMultipleConnections = 0;
            public string EncodingType = "Auto";
            public int BypassProxy = 0;
            public int Colour = 0;
            public int SyncBrowsing = 0;
            public int DirectoryComparison = 0;

            /// <summary>
            /// remoteDir may be omitted; a null RemoteDir, Comments or LocalDir produces no
            /// element.
            /// </summary>
            public FileZillaServer(string name, string host, string user, string password, string remoteDir=null)
            {
                Name = name;
                Host = host;
                User = user;
                Password = password;
                RemoteDir = remoteDir;
            }

            public string Host { get; set; }
            public string User { get; set; }
            public string Password { get; set; }
            public string Name { get; set; }
            public string Comments { get; set; }
            public string LocalDir { get; set; }
            public string RemoteDir { get; set; }

            /// <summary>
            /// Builds a new FileZilla3Server on every call, copying each setting field by field. A
            /// new setting reaches the XML only once it is declared on FileZilla3Server and copied
            /// here.
            /// </summary>
            public FileZilla3Server ToXmlSchema()
            {
                FileZilla3Server server=new FileZilla3Server();

                server.Host = this.Host;
                server.Port = this.Port;
                server.Protocol = Protocol;
                server.Type = this.Type;
                server.User = this.User;
                server.Pass = new FileZilla3ServerPass();
                server.Pass.encoding = "base64";
                server.PasvMode = this.PassiveMode;
                // The stored text is the output of Strings.Base64Encode, matching the encoding
                // label set above.
                server.Pass.Value = Strings.Base64Encode(this.Password);
                server.Logontype = this.Logontype;
                server.TimezoneOffset = this.TimezoneOffset;
                server.MaximumMultipleConnections = this.MaximumMultipleConnections;
                server.EncodingType = this.EncodingType;
                server.BypassProxy = this.BypassProxy;
                server.Name = this.Name;
                server.Comments = this.Comments;
                server.Colour = this.Colour;
                server.LocalDir = this.LocalDir;
                server.RemoteDir = this.RemoteDir;
                server.SyncBrowsing = this.SyncBrowsing;
                server.DirectoryComparison = this.DirectoryComparison;
                return server;
            }
        }
        
    }
}
