<%@ Control Language="C#" Inherits="Telerik.WebControls.EditorControls.Mcms.LocalAttachmentInserter" %>
<%-- Local tab of the Document Manager: uploads a local file as an attachment and inserts a link to it. --%>
<script type="text/javascript">
var isLocalErrorVisible = false;
function checkLocalAttachmentSubmissionConditions() {
	return document.getElementById(LocalFileUploadID).value != "";
}
function changeLocalTarget(list, targetId) {
	document.getElementById(targetId).value = list.value;
}
function InsertLocal(url, tooltipId, targetId) {
	var tooltip = document.getElementById(tooltipId).value, target = document.getElementById(targetId).value;
	insertToEditor('<a href="' + url + '" title="' + tooltip + '"' + (target ? ' target="' + target + '"' : '') + '>'
		+ url.substring(url.lastIndexOf('/') + 1) + '</a>');
}
</script>
<table class="localAttachment" runat="server">
	<tr><td>File</td><td><input type="file" id="LocalFileUpload" runat="server" /></td></tr>
	<tr><td>Tooltip</td><td><asp:TextBox id="localTooltip" runat="server" /></td></tr>
	<tr><td>Target</td><td><asp:TextBox id="localLinkTarget" runat="server" />
		<asp:DropDownList id="ddlLocalLinkTarget" runat="server">
			<asp:ListItem Value="" /><asp:ListItem Value="_blank" /><asp:ListItem Value="_self" /><asp:ListItem Value="_parent" /><asp:ListItem Value="_top" />
		</asp:DropDownList></td></tr>
	<tr><td colspan="2"><asp:Label id="lblfileExtensionsHolder" runat="server" Text="Allowed extensions:" />
		<asp:Label id="allowedLocalFileExtensions" runat="server" />; maximum size <asp:Label id="maxLocalFileSize" runat="server" /> KB</td></tr>
	<tr id="localFileMessageHolderRow" runat="server" visible="false"><td colspan="2"><div id="localFileMessage" runat="server" visible="false"></div></td></tr>
	<tr><td colspan="2"><button id="uploadButton" runat="server">Upload and insert</button></td></tr>
</table>
<asp:Literal id="javascriptHolder" runat="server" />
