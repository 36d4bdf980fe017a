/*
 * An empty component class with no members; it only brings these namespaces into scope.
 */
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.JSInterop;

namespace DORRIMEX.CMS.Client;

public class _Imports : ComponentBase
{
}
