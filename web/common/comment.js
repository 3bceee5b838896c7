function check_comment() {
    var fields = [["comment_nickname", "昵称不能为空！"], ["comment_email", "邮件不能为空！"], ["comment_content", "请你填写评论！"]];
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
