/*
 * Serves the stored Node rows, with each row's JSON configuration parsed into a typed model before
 * the list is returned.
 */
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Selroro.Interfaces;
using Selroro.Server.Domain;
using Selroro.Server.Domain.Entities;
using Selroro.Server.Domain.Models;
using Selroro.Server.Infrastructure;
using Selroro.Server.Persistence.Abstract;
using Selroro.Server.Service.Implementation;
using Selroro.Domain.Shared;

namespace Selroro.Server.Service;

public class NodeService : RepoBase<Node>
{
    public NodeService() : base(true)
    {
    }

    public ResponseObjects GetAll()
    {
        ResponseObjects r = new ResponseObjects();

        r.objects = Read();
        
        foreach(Node n in (List<Node>)r.objects)
        {
            // The config property is filled in on each object in place from its conf_json text, so
            // the list placed in r.objects comes back with parsed models.
            n.config = JsonConvert.DeserializeObject<ConfigModel>(n.conf_json);
        }
        return r;
    }

}
