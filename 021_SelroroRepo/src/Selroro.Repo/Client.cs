/*
 * Supplies a RepoBase subclass whose zip name and development and production channel values are
 * fixed strings returned through overridden properties.
 */
using ICSharpCode.SharpZipLib.Zip;
using Selroro.Bot.Model;
using Selroro.Interfaces;
using RestSharp;

namespace Selroro.Repo
{
    public class Client : RepoBase
    {
        /// <summary>
        /// Readonly and set inline, so these values cannot change after construction.
        /// </summary>
        private readonly string _ZIP_NAME = "SELRORO_CLIENT";
        private readonly string _DEV_CHANNEL = "BETATESTER";
        private readonly string _PROD_CHANNEL = "CLIENT";

        /// <summary>
        /// Adds no setup of its own beyond calling RepoBase's parameterless constructor.
        /// </summary>
        public Client() : base() { }

        //override the zipName and channel properties
        public override string ZIP_NAME { get { return _ZIP_NAME; } }
        public override string DEV_CHANNEL { get { return _DEV_CHANNEL; } }
        public override string PROD_CHANNEL { get { return _PROD_CHANNEL; } }


    }
}
