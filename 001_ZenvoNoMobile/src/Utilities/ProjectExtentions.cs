/*
 * Treats a project as new when it is null or its ID is 0.
 */
using ZenvoNo.Mobile.Models;
using System.Diagnostics.CodeAnalysis;

namespace ZenvoNo.Mobile.Utilities
{
    public static class ProjectExtentions
    {
        /// <summary>
        /// NotNullWhen(false) lets callers use the project without null checks once this returns
        /// false.
        /// </summary>
        public static bool IsNullOrNew([NotNullWhen(false)] this Project project)
        {
            return project == null || project.ID == 0;
        }
    }

}
