using System;
using System.Threading.Tasks;

namespace DORRIMEX.CMS.Common.Interfaces
{
    /// <summary>
    /// Delegate for async event handling with parameter type T.
    /// </summary>
    public delegate Task AsyncEventHandler<T>(object sender, T e);
}
