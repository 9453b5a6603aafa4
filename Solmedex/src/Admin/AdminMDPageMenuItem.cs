/*
 * Plain data for one admin menu entry: title, icon, the page type to open, and an optional command
 * name that the selection handler checks first.
 */
using System;

namespace Solmedex.Admin
{
    public class AdminMDPageMenuItem
    {
        public AdminMDPageMenuItem()
        {
            // The default keeps TargetType non-null for entries that never set it, such as logout.
            TargetType = typeof(AdminMDPageDetail);
        }
        public int Id { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
        public Type TargetType { get; set; }
        public string CommandName { get; set; }
    }
}
