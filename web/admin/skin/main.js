// 框架页脚本：框架打开期间每 5 分钟(远在 SecurityOnlines 的 3155 秒之内)刷新登录状态，再检查会话是否仍然有效
window.setInterval(function () {
    tSecurity('SecurityUpdate.aspx', '', null, function () {
        tSecurity('SecurityOnlines.aspx', '', /^2000[1-4]$/);
    });
}, 300000);
