// MultipleSelectLinkAge: the category picker. Served by /MutipleSelectReturn.ashx?JS, which also answers its lists.
function MSPost(body, done) {
    var xhr = new XMLHttpRequest();
    xhr.open("POST", "/MutipleSelectReturn.ashx", true);
    xhr.onreadystatechange = function () {
        if (xhr.readyState == 4 && xhr.status == 200) done(xhr.responseText);
    };
    xhr.send(body);
}

function MSDisplay(id, display) {
    document.getElementById(id + "_mLayer").style.display = display;
    document.getElementById("MultipleSelectBgDiv").style.display = display;
}

function MultipleSelectShow(id) {
    MSDisplay(id, "block");
    MultipleSelectCheckSun(id);
}

function MultipleSelectSetClose(id) {
    MSDisplay(id, "none");
}

// The chosen boxes, t_ID_VALUE with the text as their value, in ID_mLayer4.
function MSChosen(id) {
    return document.getElementById(id + "_mLayer4").getElementsByTagName("input");
}

function MSFind(id, value) {
    var chosen = MSChosen(id);
    for (var i = 0; i < chosen.length; i++)
        if (chosen[i].id == "t_" + id + "_" + value) return chosen[i];
    return null;
}

function MSText(element) {
    return element.textContent || element.innerText;
}

function MSHid(element, hid) {
    element.className = element.className.replace(/ hid/g, "") + (hid ? " hid" : "");
}

function MSRemove(id, value) {
    var box = MSFind(id, value), sun = document.getElementById(id + "_" + value), all = document.getElementById(id + "_all");
    if (box) box.parentNode.parentNode.removeChild(box.parentNode);
    if (sun) sun.checked = false;
    if (all.value == value) all.checked = false;
    MSHid(document.getElementById(id + "_mLayer4"), MSChosen(id).length == 0);
}

function MSAdd(id, value, text, box) {
    if (MSFind(id, value)) return;
    if (MSChosen(id).length >= 5) {
        box.checked = false;
        alert("\u6700\u591a\u53ea\u80fd\u9009\u62e95\u9879");
        return;
    }
    var span = document.createElement("span"), input = document.createElement("input"), label = document.createElement("label");
    input.type = "checkbox";
    input.id = label.htmlFor = "t_" + id + "_" + value;
    input.value = text;
    input.defaultChecked = input.checked = true;
    label.appendChild(document.createTextNode(text));
    span.appendChild(input);
    span.appendChild(label);
    // Kept in the order of their values, the order in which the server reads them back.
    var layer = document.getElementById(id + "_mLayer4"), chosen = MSChosen(id), i = 0;
    while (i < chosen.length && chosen[i].id < input.id) i++;
    layer.insertBefore(span, i < chosen.length ? chosen[i].parentNode : null);
    MSHid(layer, false);
}

// The id of the control that a box belongs to, from the layer that holds it.
function MSId(box, layer) {
    var div = box.parentNode.parentNode.id;
    return div.substring(0, div.length - layer.length);
}

function MSi_sunClick(box) {
    var id = MSId(box, "_mLayer2"), value = box.id.substring(id.length + 1);
    if (box.checked) MSAdd(id, value, MSText(box.nextSibling), box);
    else MSRemove(id, value);
}

function MSi_msgClick(box) {
    var show = /_Show$/.test(box.parentNode.parentNode.id), id = MSId(box, show ? "_Show" : "_mLayer4");
    if (box.checked) return;
    MSRemove(id, box.id.substring(id.length + 3));
    if (show) MultipleSelectSetValue(id);
}

function MSi_allClick(id) {
    var all = document.getElementById(id + "_all");
    if (!all.checked) {
        MSRemove(id, all.value);
        return;
    }
    var chosen = MSChosen(id);
    for (var i = chosen.length - 1; i >= 0; i--) {
        var value = chosen[i].id.substring(id.length + 3);
        if (value.length > all.value.length && value.indexOf(all.value) == 0) MSRemove(id, value);
    }
    MSAdd(id, all.value, MSText(all.nextSibling), all);
}

function MultipleSelectCheckSun(id) {
    var suns = document.getElementById(id + "_mLayer2").getElementsByTagName("input"), all = document.getElementById(id + "_all");
    for (var i = 0; i < suns.length; i++) suns[i].checked = MSFind(id, suns[i].id.substring(id.length + 1)) != null;
    all.checked = MSFind(id, all.value) != null;
}

function MSChange(id) {
    var select = document.getElementById(id + "_M"), value = select.value;
    var all = document.getElementById(id + "_all");
    all.value = value;
    all.nextSibling.innerHTML = select.options[select.selectedIndex].innerHTML;
    MSPost(value + "|" + document.getElementById(id + "_Div").getAttribute("tbname"), function (answer) {
        var list = new Function(answer + " return list;")();
        var layer = document.getElementById(id + "_mLayer2");
        layer.innerHTML = "";
        for (var i = 0; i < list.length; i++) {
            var span = document.createElement("span"), input = document.createElement("input"), label = document.createElement("label");
            input.type = "checkbox";
            input.id = label.htmlFor = id + "_" + list[i][1];
            label.appendChild(document.createTextNode(list[i][0]));
            span.appendChild(input);
            span.appendChild(label);
            layer.appendChild(span);
        }
        MultipleSelectCheckSun(id);
    });
}

function MultipleSelectSetValue(id) {
    var chosen = MSChosen(id), values = [], texts = [];
    for (var i = 0; i < chosen.length; i++) {
        values.push(chosen[i].id.substring(id.length + 3));
        texts.push(chosen[i].value);
    }
    document.getElementById(id).value = values.join(",");
    document.getElementById(id + "_ValueDetal").value = texts.join(",");
    var show = document.getElementById(id + "_Show");
    show.innerHTML = document.getElementById(id + "_mLayer4").innerHTML;
    MSHid(show, values.length == 0);
    MultipleSelectSetClose(id);
}

// Where the .htc and XBL bindings that the css attaches do not run, one listener binds the same clicks.
if (document.addEventListener) {
    document.addEventListener("click", function (e) {
        var box = e.target, layer = box.parentNode && box.parentNode.parentNode;
        if (box.type != "checkbox" || !layer || !layer.id) return;
        if (/_mLayer2$/.test(layer.id)) MSi_sunClick(box);
        else if (/_mLayer4$|_Show$/.test(layer.id)) MSi_msgClick(box);
    }, false);
}
