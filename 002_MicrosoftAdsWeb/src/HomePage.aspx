<%@ Page language="c#" AutoEventWireup="false" %>
<html>
<head>
	<title>ADS Web Home</title>
	<script src="js/AdsWeb.js"></script>
</head>
<body>
	<h2>Running Jobs</h2>
	<iframe name="running_jobs" id="running_jobs" src="RunningJobs.aspx" width="100%" height="400" frameborder="0"></iframe>
	<iframe name="poller" id="poller" src="poller.aspx" style="display:none"></iframe>
</body>
</html>
