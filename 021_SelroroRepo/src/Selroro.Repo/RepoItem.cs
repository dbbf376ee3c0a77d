/*
 * Groups a version, a channel and a remote search item as settable properties, with no logic.
 */
using System;
using Selroro.Interfaces;
using Limilabs.FTP.Client;

namespace Selroro.Repo
{
    public class RepoItem
    {
        public Version version { get; set; }
        public Channel channel { get; set; }
        public RemoteSearchItem item { get; set; }
    }

}
