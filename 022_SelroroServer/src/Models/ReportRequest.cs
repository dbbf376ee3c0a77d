/*
 * Report request carrying a category name, and a response listing error strings.
 */
using System.Collections.Generic;

namespace Selroro.Server.Models;

public class ReportRequest
{
    public string category_name { get; set; }
}

public class ReportResponse
{
    public List<string> errors {get;set;}
}
