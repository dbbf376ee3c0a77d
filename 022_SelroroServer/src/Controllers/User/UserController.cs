/*
 * Authenticated CRUD endpoints for users on the api/user route, each handing straight to the user
 * service. The HTTP verb decides the operation: PUT creates, POST updates, DELETE removes by
 * integer id, and GET reads.
 */
using Microsoft.AspNetCore.Mvc;
using Selroro.Server.Controllers.Abstract;
using Selroro.Server.Domain.Models;
using Selroro.Server.Service.Implementation.User;

namespace Selroro.Server.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class UserController : AuthBaseController
{
    private readonly UserService _userService;

    public UserController(UserService userService) 
        => _userService = userService;

    [Route("api/user")]
    [HttpPut]
    public int Put(UserModel user) => _userService.Create(user);
    
    [Route("api/user")]
    [HttpPost]
    public int Post(UserModel user) => _userService.Update(user);

    [Route("api/user/{id:int}")]
    [HttpDelete]
    public int Delete(int id) => _userService.Delete(id);

    /// <summary>
    /// Passes false to Read. Its meaning is not given here, and the result is returned as dynamic.
    /// </summary>
    [Route("api/user")]
    [HttpGet]
    public dynamic Get() => _userService.Read(false);
}
