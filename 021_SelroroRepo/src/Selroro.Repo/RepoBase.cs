namespace Selroro.Repo
{
    /// <summary>
    /// A software package in the download repository: the name of its zip and the repository
    /// channels of its beta (dev) and production builds.
    /// </summary>
    public abstract class RepoBase
    {
        protected RepoBase() { }

        public abstract string ZIP_NAME { get; }
        public abstract string DEV_CHANNEL { get; }
        public abstract string PROD_CHANNEL { get; }
    }
}
