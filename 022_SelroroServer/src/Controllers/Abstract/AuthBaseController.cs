/*
 * Base class that puts the Authentication attribute on controllers inheriting from it.
 */
using Selroro.Server.Attribute;

namespace Selroro.Server.Controllers.Abstract;

[Authentication]
public class AuthBaseController : BaseController
{
}
