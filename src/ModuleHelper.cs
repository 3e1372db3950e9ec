/*
 * Collects the modules granted to a role by reading each module-role link for that role and
 * fetching the linked module by its id.
 */
namespace CMS.Util
{
    public class ModuleHelper
    {
        public ModuleHelper()
        {
        }

        public static ModuleCollection getByRole(int roleId)
        {
            ModuleCollection modules = new ModuleCollection();
            ModuleRoleCollection moduleRoles = CMS.DAL.Factories.ModuleRoleRepository.Current.GetByRoleId(roleId);
            foreach (ModuleRole moduleRole in moduleRoles) { modules.Add(CMS.DAL.Factories.ModuleRepository.Current.GetById(moduleRole.ModuleId)[0]); }
            return modules;
        }
    }
}
