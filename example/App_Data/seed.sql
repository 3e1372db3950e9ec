INSERT INTO [Template] (Id, Path) VALUES (1, 'default.aspx'), (2, 'page.aspx');
INSERT INTO [Structure] (Id, ParentId, Name, HtmlTitle, Rank, Visible, Active, RedirectToId, NeedsAuthentication, TemplateId, ShortPathPart, LinkTarget, ExternalURL) VALUES
 (1, 0, 'Main', 'Main', 1, 1, 1, 0, 0, 1, '', '', ''),
 (2, 1, 'Home', 'Home', 1, 1, 1, 0, 0, 1, '', '', ''),
 (3, 2, 'Latest News', 'Latest news', 1, 1, 1, 0, 0, 2, '', '', ''),
 (4, 1, 'About us', 'About us', 2, 1, 1, 0, 0, 2, 'about', '', ''),
 (5, 1, 'Start', 'Start', 3, 1, 1, 2, 0, 1, '', '', ''),
 (6, 1, 'Partner', 'Partner', 4, 1, 1, 0, 0, 0, '', '_blank', 'http://partner.example.org/'),
 (7, 1, 'Members', 'Members', 5, 1, 1, 0, 1, 2, '', '', ''),
 (8, 1, 'Hidden', 'Hidden', 6, 0, 1, 0, 0, 2, '', '', '');
INSERT INTO [Roles] (Id, Name) VALUES (1, 'Administrator'), (2, 'Editor');
INSERT INTO [User] (Id, Username, Password, Name, Email, StartingStructureId, CMSTranslations) VALUES
 (1, 'admin', 'secret', 'Site Admin', 'admin@example.org', 0, ''),
 (2, 'editor', 'pencil', 'Page Editor', 'editor@example.org', 2, '');
INSERT INTO [UserRoles] (UserId, RoleId) VALUES (1, 1), (2, 2);
INSERT INTO [CMSMenu] (Id, ParentId, Name, Rank) VALUES (1, NULL, 'CMS:Structure', 1), (2, NULL, 'CMS:Users', 2), (3, 1, 'CMS:Pages', 1);
INSERT INTO [CMSMenuRoles] (CMSMenuId, RoleId) VALUES (1, 1), (2, 1), (3, 1), (1, 2), (3, 2);
INSERT INTO [Module] (Id, Name) VALUES (1, 'News'), (2, 'Gallery');
INSERT INTO [ModuleRole] (ModuleId, RoleId) VALUES (1, 1), (2, 1), (1, 2);
