/*
 * COM-visible contract for recording one usage event from a banner, action, category, location and
 * user values.
 */
using System;
using System.Runtime.InteropServices;

namespace CydaBex
{
    [Guid("77DDBFA4-0BFF-40F2-B5E4-BAA4C9793F2E")]
    [ComVisible(true)]
    public interface ITracing
    {
        void Trace(string bannerName, string action, string category, string software, string region, string province, string uid, string role);
    }
}
