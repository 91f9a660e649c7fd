// LinkAge: the cascading select. Served by /LinkAgeReturn.ashx, which also answers its lists.
function LinkAgePost(body, done) {
    var xhr = new XMLHttpRequest();
    xhr.open("POST", "/LinkAgeReturn.ashx", true);
    xhr.onreadystatechange = function () {
        if (xhr.readyState == 4 && xhr.status == 200) done(xhr.responseText);
    };
    xhr.send(body);
}

function LinkAgeChange() {
    var e = window.event, select = e.target || e.srcElement, div = select.parentNode;
    var id = div.id.substring(0, div.id.length - 4), selects = div.getElementsByTagName("select");
    var texts = [], value = "", i;
    for (i = selects.length - 1; selects[i] != select; i--) div.removeChild(selects[i]);
    for (i = 0; i < selects.length; i++) {
        if (selects[i].value) {
            value = selects[i].value;
            texts.push(selects[i].options[selects[i].selectedIndex].text);
        }
    }
    document.getElementById(id).value = value;
    var text = document.getElementById(id + "_Text");
    text.value = texts.join(" -> ");
    if (!select.value) {
        if (text.onchange) text.onchange();
        return;
    }
    LinkAgePost("<r><type>list</type><value>" + select.value + "</value><tbname>" + div.getAttribute("tbname") + "</tbname></r>", function (answer) {
        var list = new Function(answer + " return list;")();
        if (list.length > 0) {
            var sun = document.createElement("select");
            sun.id = sun.name = id + "_" + Math.random().toString(36).substring(2, 10);
            sun.onchange = LinkAgeChange;
            if (div.getAttribute("isfather") == "true")
                sun.options.add(new Option(div.getAttribute("suntext").replace("{0}", texts[texts.length - 1]), ""));
            for (var j = 0; j < list.length; j++) sun.options.add(new Option(list[j][0], list[j][1]));
            div.appendChild(sun);
        }
        if (text.onchange) text.onchange();
    });
}

function TextChange(id, fun) {
    if (fun) window.eval(fun);
}
