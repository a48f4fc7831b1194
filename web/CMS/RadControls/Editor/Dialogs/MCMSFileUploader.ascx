<%@ Control Language="C#" Inherits="Telerik.WebControls.EditorControls.MCMSFileUploader" %>
<%-- Upload tab of the file dialogs: a file with the display name and description of the new resource. --%>
<table class="uploader">
	<tr><td>File</td><td><input type="file" id="FileToUpload" runat="server" /></td></tr>
	<tr><td>Display name</td><td><asp:TextBox id="txtDisplayName" runat="server" /></td></tr>
	<tr><td>Description</td><td><asp:TextBox id="txtDescription" runat="server" /></td></tr>
	<tr><td colspan="2"><asp:Button id="UploadButton" runat="server" Text="Upload" /> <asp:Label id="UploadMessage" runat="server" /></td></tr>
</table>
