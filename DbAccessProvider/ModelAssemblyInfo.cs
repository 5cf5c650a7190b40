using System.Data.Metadata.Edm;
using System.Data.Objects.DataClasses;
using DbAccessProvider;

// EDM metadata of the ixnoriaModel entity classes: one attribute for every relationship that a
// navigation property names (the entities need all of them, even when used detached).
[assembly: EdmSchemaAttribute()]
[assembly: EdmRelationshipAttribute("ixnoriaModel", "MembershipApplication", "Applications", RelationshipMultiplicity.One, typeof(Applications), "Memberships", RelationshipMultiplicity.Many, typeof(Memberships))]
[assembly: EdmRelationshipAttribute("ixnoriaModel", "MembershipUser", "Users", RelationshipMultiplicity.One, typeof(Users), "Memberships", RelationshipMultiplicity.ZeroOrOne, typeof(Memberships))]
[assembly: EdmRelationshipAttribute("ixnoriaModel", "UserProfile", "Users", RelationshipMultiplicity.One, typeof(Users), "Profiles", RelationshipMultiplicity.ZeroOrOne, typeof(Profiles))]
[assembly: EdmRelationshipAttribute("ixnoriaModel", "RoleApplication", "Applications", RelationshipMultiplicity.One, typeof(Applications), "Roles", RelationshipMultiplicity.Many, typeof(Roles))]
[assembly: EdmRelationshipAttribute("ixnoriaModel", "UsersInRoles", "Roles", RelationshipMultiplicity.Many, typeof(Roles), "Users", RelationshipMultiplicity.Many, typeof(Users))]
[assembly: EdmRelationshipAttribute("ixnoriaModel", "FKC26F3C37C9DE0750", "Entrance", RelationshipMultiplicity.One, typeof(Entrance), "Passage", RelationshipMultiplicity.Many, typeof(Passage))]
[assembly: EdmRelationshipAttribute("ixnoriaModel", "FK_Heights_Passage", "Passage", RelationshipMultiplicity.One, typeof(Passage), "Heights", RelationshipMultiplicity.ZeroOrOne, typeof(Heights))]
[assembly: EdmRelationshipAttribute("ixnoriaModel", "FK_Entrance_Shop", "Shop", RelationshipMultiplicity.One, typeof(Shop), "Entrance", RelationshipMultiplicity.Many, typeof(Entrance))]
