<%@ Page Language="C#" %>
<%@ Import Namespace="Microsoft.ContentManagement.Publishing" %>
<script runat="server">
	// The Image Manager of the body opens at the Images gallery.
	void Page_Load(object sender, EventArgs e)
	{
		Body.DefaultImageResourceGallery = (ResourceGallery)CmsHttpContext.Current.Searches.GetByPath("/Resources/Images");
	}
</script>
<html>
<head><title>MCMS template</title></head>
<body>
<form id="form" runat="server">
	<cms:AuthoringConsole id="Console" runat="server" />
	<h2>Body</h2>
	<rade:RadEditorPlaceHolderControl id="Body" runat="server" PlaceholderToBind="Body"
		InheritDefinitionFormatting="true" AllowSpecialTags="true" UseDescriptionAsDefaultTooltip="true"
		Fonts="Georgia,Tahoma" Paragraphs="Title,<h2>,Text,<p>" CssClasses="Note,note,Warning,warning" CssFiles="~/site.css" />
	<h2>Summary</h2>
	<rade:RadEditorPlaceHolderControl id="Summary" runat="server" PlaceholderToBind="Summary" />
</form>
</body>
</html>
