/*
 * Adds the license type for one product: it supplies a fixed installation directory under the
 * common application data folder and a product name, and it reads an extra Tunnel section. Loading
 * works through the base class, which calls CustomLoadFromStream last, after rewinding the stream
 * to its start. A document whose root is not named License leaves Tunnel as constructed.
 */
namespace Flex.Common.License
{
    using System;
    using System.IO;
    using System.Xml.Linq;

    [Signature("FULIC")]
    public class DRARAVANFusion : License
    {
        public override string InstallationDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"PrilaRio, Inc\DRARAVANFusion\License");

        public override string ProductName => "DRARAVAN Fusion";


        public FlexTunnel Tunnel { get; set; } = new FlexTunnel();

        protected override void CustomLoadFromStream(Stream stream)
        {
            XDocument Document = XDocument.Load(stream);
            var Root = Document.Element("License");

            if (Root == null)
                return;

            LoadTunnel(Root);
        }

        /// <summary>
        /// Only direct children of the Tunnel element are read. A missing child casts to a null
        /// string, so that property becomes null rather than keeping an earlier value.
        /// </summary>
        private void LoadTunnel(XElement parentNode)
        {
            XElement vNode = parentNode.Element("Tunnel");
            if (vNode == null)
                return;

            Tunnel.AccountTag = (string)vNode.Element("AccountTag");
            Tunnel.Alias = (string)vNode.Element("Alias");
            Tunnel.DomainName = (string)vNode.Element("DomainName");
            Tunnel.TunnelId = (string)vNode.Element("TunnelId");
            Tunnel.TunnelName = (string)vNode.Element("TunnelName");
            Tunnel.TunnelSecret = (string)vNode.Element("TunnelSecret");
        }
    }

}
