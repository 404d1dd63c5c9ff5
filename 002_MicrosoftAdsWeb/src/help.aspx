<%@ Page language="c#" AutoEventWireup="false" %>
<html>
<head><title>ADS Web Help</title></head>
<body>
	<h2>ADS Web Help</h2>
	<dl>
		<dt>Status</dt><dd>ADS Web Home lists the running jobs; Job History finds past jobs; Controller Properties edits the controller's variables.</dd>
		<dt>Devices</dt><dd>Create a device, show all devices, or show the devices of a set. Right-click a device list for its commands.</dd>
		<dt>Sets</dt><dd>Create a set, or show all sets or one set's details.</dd>
		<dt>Job Templates</dt><dd>Create a job template or show them all.</dd>
		<dt>Images</dt><dd>Add an image or show them all.</dd>
	</dl>
</body>
</html>
