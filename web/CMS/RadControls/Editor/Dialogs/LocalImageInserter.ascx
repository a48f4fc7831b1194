<%@ Control Language="C#" Inherits="Telerik.WebControls.EditorControls.Mcms.LocalImageInserter" %>
<%-- Local tab of the Image Manager: uploads a local image and inserts it. --%>
<script type="text/javascript">
var isLocalErrorVisible = false;
function checkLocalImageSubmissionConditions() {
	return document.getElementById(localImageFileUploadID).value != "";
}
function InsertLocal(url, tooltipId) {
	var tooltip = document.getElementById(tooltipId).value;
	insertToEditor('<img src="' + url + '" alt="' + tooltip + '" title="' + tooltip + '" />');
}
</script>
<table class="localImage" runat="server">
	<tr><td>Image</td><td><input type="file" id="LocalImageFileUpload" runat="server" /></td></tr>
	<tr><td>Tooltip</td><td><asp:TextBox id="localTooltip" runat="server" /></td></tr>
	<tr><td colspan="2"><asp:Label id="lblfileExtensionsHolder" runat="server" Text="Allowed extensions:" />
		<asp:Label id="allowedLocalFileExtensions" runat="server" />; maximum size <asp:Label id="maxLocalImageSize" runat="server" /> KB</td></tr>
	<tr id="localImageMessageHolderRow" runat="server" visible="false"><td colspan="2"><div id="localImageMessage" runat="server" visible="false"></div></td></tr>
	<tr><td colspan="2"><button id="uploadButton" runat="server">Upload and insert</button></td></tr>
</table>
<asp:Literal id="javascriptHolder" runat="server" />
