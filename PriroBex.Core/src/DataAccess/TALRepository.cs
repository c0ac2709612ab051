/*
 * Declares two callback types: one handles a single TAL event, the other a single database object
 * of any type.
 */
using Newtonsoft.Json;

using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Http;

namespace PriroBex.Core.DataAccess
{
    public delegate void ProcessTALEventDelegate(TALEvent talEvent);
    public delegate void ProcessDbObjectDelegate<T>(T dbObject);
}
