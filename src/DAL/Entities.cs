/*
 * Plain entity classes, one per database table, each paired with a typed collection and, in the
 * two namespaces further down, a repository. Repository takes the table name from the entity class
 * name in brackets and fills each property from the column of the same name, so renaming a class
 * or property changes the SQL it reads and writes. The column enums go to EntityCollection's Find,
 * FindAll and Sort, which look a property up by the enum member's name. Insert writes every public
 * property except one named Id.
 */
using CMS.Core.DAL;
using CMS.Core.Db;

namespace CMS
{
    public class Structure
    {
        /// <summary>
        /// GetById filters on this column, and Insert leaves it out so the database supplies it;
        /// the inserted object's Id stays 0 because Insert reads nothing back.
        /// </summary>
        public int Id { get; set; }
        public int ParentId { get; set; }
        /// <summary>
        /// Strings start as "" so a NULL column, which Select skips, leaves "" rather than null,
        /// and inserting an untouched entity sends "" rather than NULL.
        /// </summary>
        public string Name { get; set; } = "";
        public string HtmlTitle { get; set; } = "";
        public int Rank { get; set; }
        /// <summary>
        /// Select converts the column value with Convert.ChangeType, so a bit or integer column
        /// fills this: 1 becomes true, 0 false.
        /// </summary>
        public bool Visible { get; set; }
        public bool Active { get; set; }
        public int RedirectToId { get; set; }
        public bool NeedsAuthentication { get; set; }
        public int TemplateId { get; set; }
        public string ShortPathPart { get; set; } = "";
        public string LinkTarget { get; set; } = "";
        public string ExternalURL { get; set; } = "";
    }

    /// <summary>
    /// Each member name is passed to GetProperty by EntityCollection, so a member without a
    /// Structure property of exactly that name makes Find, FindAll and Sort throw.
    /// </summary>
    public enum StructureColumns { Id, ParentId, Name, HtmlTitle, Rank, Visible, Active, RedirectToId, NeedsAuthentication, TemplateId, ShortPathPart, LinkTarget, ExternalURL }

    public class StructureCollection : EntityCollection<Structure, StructureCollection> { }

    public class Template
    {
        public int Id { get; set; }
        public string Path { get; set; } = "";
    }

    public enum TemplateColumns { Id, Path }

    public class TemplateCollection : EntityCollection<Template, TemplateCollection> { }

    public class User
    {
        public int Id { get; set; }
        public string Username { get; set; } = "";
        public string Password { get; set; } = "";
        public string Name { get; set; } = "";
        public string Email { get; set; } = "";
        public System.DateTime LoginLast { get; set; }
        public int StartingStructureId { get; set; }
        /// <summary>
        /// The tests fill this with the app-relative path of a titles XML file, or '' for none.
        /// </summary>
        public string CMSTranslations { get; set; } = "";
    }

    public class UserCollection : EntityCollection<User, UserCollection> { }

    /// <summary>
    /// No Id property, so Insert writes both columns.
    /// </summary>
    public class UserRoles
    {
        public int UserId { get; set; }
        public int RoleId { get; set; }
    }

    public class UserRolesCollection : EntityCollection<UserRoles, UserRolesCollection> { }

    public class Roles
    {
        public int Id { get; set; }
        public string Name { get; set; } = "";
    }

    public class RolesCollection : EntityCollection<Roles, RolesCollection> { }

    public class Module
    {
        public int Id { get; set; }
        public string Name { get; set; } = "";
    }

    public class ModuleCollection : EntityCollection<Module, ModuleCollection> { }

    public class ModuleRole
    {
        public int ModuleId { get; set; }
        public int RoleId { get; set; }
    }

    public class ModuleRoleCollection : EntityCollection<ModuleRole, ModuleRoleCollection> { }

    public class CMSMenu
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public string Name { get; set; } = "";
        public int Rank { get; set; }
    }

    public enum CMSMenuColumns { Id, ParentId, Name, Rank }

    public class CMSMenuCollection : EntityCollection<CMSMenu, CMSMenuCollection> { }

    public class CMSMenuRoles
    {
        public int CMSMenuId { get; set; }
        public int RoleId { get; set; }
    }

    public enum CMSMenuRolesColumns { CMSMenuId, RoleId }

    public class CMSMenuRolesCollection : EntityCollection<CMSMenuRoles, CMSMenuRolesCollection> { }

    public class Log
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public System.DateTime DateTime { get; set; }
        public string Type { get; set; } = "";
        public string Message { get; set; } = "";
    }

    public class LogCollection : EntityCollection<Log, LogCollection> { }
}

namespace CMS.DAL.Factories
{
    public class StructureRepository : Repository<Structure, StructureCollection, StructureRepository> { }

    public class TemplateRepository : Repository<Template, TemplateCollection, TemplateRepository> { }

    public class RolesRepository : Repository<Roles, RolesCollection, RolesRepository> { }

    public class ModuleRepository : Repository<Module, ModuleCollection, ModuleRepository> { }

    public class ModuleRoleRepository : Repository<ModuleRole, ModuleRoleCollection, ModuleRoleRepository>
    {
        /// <summary>
        /// The string is both the bracketed column name and the parameter name in GetBy's SQL, so
        /// it must match the column exactly.
        /// </summary>
        public ModuleRoleCollection GetByModuleId(int moduleId) { return GetBy("ModuleId", moduleId); }
        public ModuleRoleCollection GetByRoleId(int roleId) { return GetBy("RoleId", roleId); }
    }

    public class CMSMenuRepository : Repository<CMSMenu, CMSMenuCollection, CMSMenuRepository> { }

    public class CMSMenuRolesRepository : Repository<CMSMenuRoles, CMSMenuRolesCollection, CMSMenuRolesRepository>
    {
        public CMSMenuRolesCollection GetByRoleId(int roleId) { return GetBy("RoleId", roleId); }
        public CMSMenuRolesCollection GetByCMSMenuId(int cmsMenuId) { return GetBy("CMSMenuId", cmsMenuId); }
    }

    public class LogRepository : Repository<Log, LogCollection, LogRepository> { }
}

namespace CMS.DAL.SqlClient
{
    /// <summary>
    /// Its own type is the third argument, so UserRepositoryBase.Current is a UserRepositoryBase; a
    /// class derived from it would share that same instance.
    /// </summary>
    public class UserRepositoryBase : Repository<User, UserCollection, UserRepositoryBase> { }

    public class UserRolesRepositoryBase : Repository<UserRoles, UserRolesCollection, UserRolesRepositoryBase>
    {
        public UserRolesCollection GetByUserId(int userId) { return GetBy("UserId", userId); }
    }
}
