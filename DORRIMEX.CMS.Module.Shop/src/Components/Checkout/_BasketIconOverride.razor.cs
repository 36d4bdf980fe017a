/*
 * Declares an empty component that renders nothing of its own.
 */
using Microsoft.AspNetCore.Components;

namespace DORRIMEX.CMS.Module.Shop.Components.Checkout
{
    public class _BasketIconOverride : ComponentBase
    {

    }
}
