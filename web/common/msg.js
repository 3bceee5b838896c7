function check_msg() {
    var fields = [["msg_nickname", "昵称不能为空！"], ["msg_email", "邮件不能为空！"], ["msg_content", "请你填写留言！"]];
    for (var i = 0; i < fields.length; i++) {
        var field = document.getElementById(fields[i][0]);
        if (field.value == "") {
            alert(fields[i][1]);
            field.focus();
            return false;
        }
    }
    return true;
}
