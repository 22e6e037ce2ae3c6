// Stand-in for TorlerelSystem, the using project's own library that the generated managers derive
// from and that can't be had here. Its classes hand on to the framework's managers, so the
// framework's own lookup does the fallback for names that are not in the generated table. A manager
// made from a type gives that type's full name as BaseName, as the generated table's keys are made;
// the framework's gives the type's name alone.
using System;
using System.Reflection;

namespace TorlerelSystem.ComponentModel
{
    /// <summary>
    /// Base of the generated System.ComponentModel.ComponentResourceManager
    /// </summary>
    public class ComponentResourceManager : System.ComponentModel.ComponentResourceManager
    {
        /// <summary>
        /// ComponentResourceManager
        /// </summary>
        public ComponentResourceManager() { }

        /// <summary>
        /// ComponentResourceManager
        /// </summary>
        /// <param name="resourceSource">resourceSource</param>
        public ComponentResourceManager(Type resourceSource) : base(resourceSource) { this.resourceSource = resourceSource; }

        /// <summary>
        /// The type the manager was made from, if any
        /// </summary>
        private readonly Type resourceSource;

        /// <summary>
        /// BaseName
        /// </summary>
        public override string BaseName => resourceSource?.FullName ?? base.BaseName;
    }
}

namespace TorlerelSystem.Resources
{
    /// <summary>
    /// Base of the generated System.Resources.ResourceManager and MySystem.Resources.ResourceManager
    /// </summary>
    public class ResourceManager : System.Resources.ResourceManager
    {
        /// <summary>
        /// ResourceManager
        /// </summary>
        /// <param name="resourceSource">resourceSource</param>
        public ResourceManager(Type resourceSource) : base(resourceSource) { this.resourceSource = resourceSource; }

        /// <summary>
        /// ResourceManager
        /// </summary>
        /// <param name="baseName">baseName</param>
        /// <param name="assembly">assembly</param>
        public ResourceManager(string baseName, Assembly assembly) : base(baseName, assembly) { }

        /// <summary>
        /// ResourceManager
        /// </summary>
        /// <param name="baseName">baseName</param>
        /// <param name="assembly">assembly</param>
        /// <param name="usingResourceSet">usingResourceSet</param>
        public ResourceManager(string baseName, Assembly assembly, Type usingResourceSet) : base(baseName, assembly, usingResourceSet) { }

        /// <summary>
        /// The type the manager was made from, if any
        /// </summary>
        private readonly Type resourceSource;

        /// <summary>
        /// BaseName
        /// </summary>
        public override string BaseName => resourceSource?.FullName ?? base.BaseName;
    }
}

namespace Torlerel.Drawing
{
    /// <summary>
    /// Only here so that the generated managers' `using Torlerel.Drawing;` compiles.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
