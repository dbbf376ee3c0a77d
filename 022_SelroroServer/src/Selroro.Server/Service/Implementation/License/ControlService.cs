/*
 * Answers client control requests for licensing by the kind of action asked for. An update check
 * compares the major version stored by the version service with the version the client sends. A
 * register request yields a new Device built from the request. Any other action yields false.
 */
using Selroro.Server.Domain.Entities;
 using Selroro.Server.Domain.Enum.Request;
 using Selroro.Server.Domain.Types;
 using Selroro.Server.Service.Implementation.Version;
 
 namespace Selroro.Server.Service.Implementation.License;
 using Device = Selroro.Server.Domain.Entities.Device;
 
 public class ControlService
 {
     private readonly VersionService _versionService;
 
     public ControlService(VersionService versionService)
     {
         _versionService = versionService;
     }
     
     /// <summary>
     /// The result is an object whose type depends on the action: bool for UPDATE and for any
     /// unknown action, a Device for REGISTER, so callers must check the type before using it.
     /// </summary>
     public object Process(ControlRequest req)
     {
         switch (req.action)
         {
             case ControlAction.UPDATE:return Update(req);
             case ControlAction.REGISTER:return Register(req);
             default: return false;
         }
     }
     private bool Update(ControlRequest req)
     {
         // Parse throws if the stored server version is malformed, while a malformed client
         // version only makes the check return false.
         var server_version = System.Version.Parse(_versionService.Read().selroro_server);
         
         var client_version = new System.Version();
         if(!System.Version.TryParse(req.version,out client_version)) {return false;}
     
         // Only the major parts are compared: server 2.4.1 with client 2.0 gives true, with client
         // 3.0 gives false.
         return server_version.Major == client_version.Major;
     }
     
     private Device Register(ControlRequest req)
     {
         var m = new Device(req);
         return m;
     }
 }
